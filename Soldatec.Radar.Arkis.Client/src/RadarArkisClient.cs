/*
 * An HTTP client for the Arkis API that authenticates with a bearer token. InitializeClient builds
 * the HttpClient from configuration and logs in synchronously. Each request method sends a GET or
 * a JSON POST. On a failed status it asks LoginExpiredAndReLoggedIn whether a 401 led to a
 * successful new login, and if so calls itself once more with isRetry set. All calls share the
 * HttpClient's default headers (Accept and Authorization) and the IsAuthorized flag. Failures are
 * logged and turned into null, false or an ApiResult with a message.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Soldatec.Configuration;
using Soldatec.Diagnostics.Logging;
using Soldatec.Radar.Arkis.SharedModels;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Reflection;

namespace Soldatec.Radar.Arkis.Client
{
    public class RadarArkisClient : IRadarArkisClient
    {
        /// <summary>
        /// Created only by InitializeClient. Every other member dereferences it, so calling them
        /// before initialization throws NullReferenceException.
        /// </summary>
        private HttpClient ApiClient { get; set; }
        /// <summary>
        /// Set true only by a successful login. A 401 clears it before the new login, so it stays
        /// false if that login fails.
        /// </summary>
        public bool IsAuthorized { get; private set; }
        
        public void InitializeClient()
        {
            // Relative request paths resolve against this base address. Its trailing slash decides
            // whether its last path segment is kept.
            ApiClient = new HttpClient
            {
                BaseAddress = new Uri(Reader.GetString("RadarArkisApi", "BaseAddress"))
            };

            // Blocks until login finishes. A failed login is only logged and leaves IsAuthorized
            // false. Exceptions other than HttpRequestException propagate wrapped in an
            // AggregateException.
            ApiLogin().Wait();
        }

        public async Task<Anvandare> GetAnvändare(string username, bool isRetry = false)
        {

            using (HttpResponseMessage response = await ApiClient.GetAsync("anvandare/" + username).ConfigureAwait(false))
            {
                if (response.IsSuccessStatusCode)
                {
                    // Deserializes the body with the System.Net.Http.Formatting formatters. JSON
                    // is expected, because Accept is set to application/json after login.
                    return await response.Content.ReadAsAsync<Anvandare>().ConfigureAwait(false);
                }
                else
                {
                    // On 401 the call is retried once after a fresh login succeeds; a 401 on the
                    // retry is an error.
                    if (!isRetry && LoginExpiredAndReLoggedIn(response))
                    {
                        return await GetAnvändare(username, true).ConfigureAwait(false);
                    }
                    else
                    {
                        LogError(response);
                        // Null covers every failure, including 404 and a 401 left after re-login,
                        // so callers cannot tell these apart.
                        return null;
                    }
                }
            }
        }

        public async Task<ProjektInfo> GetProjektInfo(string projektkod, bool isRetry = false)
        {
            using (HttpResponseMessage response = await ApiClient.GetAsync("born-digital/project/" + projektkod).ConfigureAwait(false))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ProjektInfo>().ConfigureAwait(false);
                }
                else
                {
                    // The same single-retry pattern as in GetAnvändare.
                    if (!isRetry && LoginExpiredAndReLoggedIn(response))
                    {
                        return await GetProjektInfo(projektkod, true).ConfigureAwait(false);
                    }
                    else
                    {
                        LogError(response);
                        return null;
                    }
                }
            }
        }

        public async Task<bool> CheckIfBatchIsImported(string batchId, bool isRetry = false)
        {
            using (HttpResponseMessage response = await ApiClient.GetAsync("born-digital/batch/" + batchId).ConfigureAwait(false))
            {

                if (response.IsSuccessStatusCode)
                {
                    // Only the status is checked; the body is never read.
                    return true;
                }
                else
                {
                    // Any failure reads as not imported; the one retry after re-login runs only
                    // when the status was 401 and login succeeded.
                    return !isRetry && LoginExpiredAndReLoggedIn(response) && await CheckIfBatchIsImported(batchId, true).ConfigureAwait(false);
                }
            }
        }

        public async Task<ApiResult> PostImportBundle(ImportBundle importBundle, bool isRetry = false)
        {
            // importBundle is serialized as the JSON request body.
            using (HttpResponseMessage response = await ApiClient.PostAsJsonAsync("born-digital/import", importBundle).ConfigureAwait(false))
            {

                if (response.IsSuccessStatusCode)
                {
                    return new ApiResult { IsOk = true };
                }
                else
                {
                    // The 401 check comes first. A 401 on the retry, or after a failed login,
                    // falls through to the generic error.
                    if (!isRetry && LoginExpiredAndReLoggedIn(response))
                    {
                        return await PostImportBundle(importBundle, true).ConfigureAwait(false);
                    }
                    else if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        // A 404 is not logged; it returns this specific message instead of the
                        // generic one.
                        return new ApiResult { IsOk = false, ErrorMessage = "Hoppsan! Den referenskoden finns inte i Arkis. Är du säker på att du skrivit rätt?" };
                    }
                    else
                    {
                        LogError(response);
                        return GetGenericError();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new instance on every call, so no ApiResult is shared between callers.
        /// </summary>
        private static ApiResult GetGenericError()
        {
            return new ApiResult { IsOk = false, ErrorMessage = "Importen misslyckades. Kontakta IT-avdelningen för felsökning." };
        }

        public async Task<ApiResult> PostSipCreated(SipInfo sipInfo, bool isRetry = false)
        {
            using (HttpResponseMessage response = await ApiClient.PostAsJsonAsync("ingest/sip-created", sipInfo).ConfigureAwait(false))
            {
                if (response.IsSuccessStatusCode)
                {
                    return new ApiResult { IsOk = true };
                }
                else
                {
                    // Unlike PostImportBundle, a 404 here gets no special message and is logged
                    // like any other failure.
                    if (!isRetry && LoginExpiredAndReLoggedIn(response))
                    {
                        return await PostSipCreated(sipInfo, true).ConfigureAwait(false);
                    }
                    else
                    {
                        LogError(response);
                        return GetGenericError();
                    }
                }
            }
        }

        /// <summary>
        /// Posts form-encoded credentials from the RadarArkisApi configuration section, plus the
        /// app version, to auth/login. On success it stores the response body as the bearer token
        /// for all later requests.
        /// </summary>
        private async Task ApiLogin()
        {
            // Without a managed entry assembly (some test hosts) the client's own version is sent.
            string appVersion = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();

            var formData = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("username", Reader.GetString("RadarArkisApi", "Username")),
                new KeyValuePair<string, string>("password", Reader.GetString("RadarArkisApi", "Password")),
                new KeyValuePair<string, string>("appVersion", appVersion)
            };

            // The login response is a plain string token, so Accept is switched away from JSON for
            // this one request; the finally block switches it back.
            SetDefaultRequestHeaders(false);
            try
            {
                using (FormUrlEncodedContent encodedFormData = new FormUrlEncodedContent(formData))
                {
                    using (var response = await ApiClient.PostAsync("auth/login", encodedFormData).ConfigureAwait(false))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            // The whole body is used as the token, as is, with no trimming or
                            // parsing.
                            string token = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            // Set on DefaultRequestHeaders, so every later request sends it. A
                            // failed login does not clear a token stored earlier.
                            ApiClient.DefaultRequestHeaders.Authorization =
                                new AuthenticationHeaderValue("Bearer", token);
                            IsAuthorized = true;
                            Log.Information("API inloggningen gick bra!");
                        }
                        else
                        {
                            // IsAuthorized is left unchanged here. After a 401 it was already
                            // cleared, so the caller sees false.
                            Log.Error("Kunde inte logga in med API. " + response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (HttpRequestException hre)
            {
                Log.Error("Kunde inte logga in med API.", hre);
            }
            finally
            {
                // Runs after success, logged failure and any other exception (e.g. a timeout), so
                // later calls always send Accept application/json.
                SetDefaultRequestHeaders(true);
            }
        }

        /// <summary>
        /// Both branches clear Accept first, so the header always holds exactly one media type.
        /// </summary>
        private void SetDefaultRequestHeaders(bool isJson = true)
        {
            if (isJson)
            {
                ApiClient.DefaultRequestHeaders.Accept.Clear();
                ApiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            }
            else
            {
                ApiClient.DefaultRequestHeaders.Accept.Clear();
                ApiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/text"));
            }
        }

        /// <summary>
        /// Logs in again only for 401; returns true only if that new login succeeded, which callers
        /// use as the signal to retry once.
        /// </summary>
        private bool LoginExpiredAndReLoggedIn(HttpResponseMessage response)
        {

            // Only 401 triggers a new login; 403 and every other status return false immediately.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                Log.Information("Inloggningen är ej giltig längre, gör en ny inloggning");
                IsAuthorized = false;
                // Blocks the async caller until login finishes. Non-HTTP exceptions from the login
                // surface here as an AggregateException.
                ApiLogin().Wait();
                // Example: a GET returns 401, the login succeeds, and true makes the caller retry
                // with isRetry true. If the retry also gets 401, isRetry short-circuits the check,
                // so no second login runs and the error is logged.
                return IsAuthorized;
            }
            return false;
        }

        private static void LogError(HttpResponseMessage response)
        {
            // Writes the HTTP method, request URI, numeric status and reason phrase, for example
            // "404 Not Found".
            if (!response.IsSuccessStatusCode)
            {
                Log.Error(
                    $"Fel vid {response.RequestMessage.Method} {response.RequestMessage.RequestUri}: {(int)response.StatusCode} {response.ReasonPhrase}");
            }
        }
    }
}
