/*
 * Declares an awaited contract for secondary and primary lines.
 */
using TorroRex.Entities.API.Models.SecondaryLineModels;
using TorroRex.Entities.Database.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface ISecondaryLineService
    {
        /// <summary>
        /// Most members take a nullable clientId and primaryClientId, so either may be absent.
        /// </summary>
        Task<SecondaryLineResponse> AddSecondaryLine(int? clientId, int? primaryClientId, SecondaryLineRequest request);
        Task UpdateSecondaryLine(int? clientId, int? primaryClientId, int id, SecondaryLineRequest request);
        Task<List<SecondaryLineResponse>> GetMySecondaryLines(int? clientId, int? primaryClientId);
        Task<List<PrimaryLineResponse>> GetMyPrimaryLines(int? clientId);
        Task DeleteSecondaryLine(int? clientId, int? primaryClientId, int id);
        Task DeleteMyLineFromSecondaryList(int? clientId, int id);
        /// <summary>
        /// Here primaryClientId comes last and is optional, defaulting to null.
        /// </summary>
        Task SetSecondaryLineAsDefault(int? clientId, int id, int? primaryClientId = null);
        Task ValidateSecondaryLine(int? primaryClientId, BaseSecondaryLineRequest request);
        /// <summary>
        /// Unlike the other members, this one needs a non-null primaryClientId and matches by
        /// MSISDN.
        /// </summary>
        Task<SecondaryLine> GetByMsisdn(int primaryClientId, string msisdn);
    }
}
