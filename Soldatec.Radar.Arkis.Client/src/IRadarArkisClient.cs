using Soldatec.Radar.Arkis.SharedModels;
using System.Threading.Tasks;

namespace Soldatec.Radar.Arkis.Client
{
    /// <summary>
    /// Contract for the catalogue client; InitializeClient must run before the async calls, and
    /// IsAuthorized reflects the last login attempt. isRetry marks the one retry after a re-login
    /// on 401; callers leave it out.
    /// </summary>
    public interface IRadarArkisClient
    {
        bool IsAuthorized { get; }
        Task<bool> CheckIfBatchIsImported(string batchId, bool isRetry = false);
        Task<Anvandare> GetAnvändare(string username, bool isRetry = false);  
        Task<ProjektInfo> GetProjektInfo(string projektkod, bool isRetry = false);
        void InitializeClient();
        Task<ApiResult> PostImportBundle(ImportBundle importBundle, bool isRetry = false);
        Task<ApiResult> PostSipCreated(SipInfo sipInfo, bool isRetry = false);
    }
}
