using Soldatec.Radar.Arkis.SharedModels;
using System.Threading.Tasks;

namespace Soldatec.Radar.Arkis.Client
{
    /// <summary>
    /// Contract for the catalogue client; InitializeClient must run before the async calls, and
    /// IsAuthorized reflects the last login attempt.
    /// </summary>
    public interface IRadarArkisClient
    {
        bool IsAuthorized { get; }
        Task<bool> CheckIfBatchIsImported(string batchId);
        Task<Anvandare> GetAnvändare(string username);  
        Task<ProjektInfo> GetProjektInfo(string projektkod);
        void InitializeClient();
        Task<ApiResult> PostImportBundle(ImportBundle importBundle);
        Task<ApiResult> PostSipCreated(SipInfo sipInfo);
    }
}
