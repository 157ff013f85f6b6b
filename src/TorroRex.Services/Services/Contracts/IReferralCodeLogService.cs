/*
 * Declares an awaited contract for referral eligibility, applying and cancelling codes, member
 * details, code generation and per-order log lookup.
 */
using TorroRex.Entities.API.Models.ReferralCode.DTO;
using TorroRex.Entities.API.Models.ReferralCode.RequestModels;
using TorroRex.Entities.API.Models.ReferralCode.ResponseModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IReferralCodeLogService
    {
        Task<ReferralEligibiltyRsp> IsEligibleToReferr(string Msisdn, int clientId);
        Task<ReferralCodeDTO> ApplyReferralCode(ReferralCodeReq request, int clientId, ServiceLanguage language);
        /// <summary>
        /// Cancel takes the same request type and returns the same DTO type as ApplyReferralCode.
        /// </summary>
        Task<ReferralCodeDTO> CancelReferralCode(ReferralCodeReq request, int clientId, ServiceLanguage language);
        Task<MembersDetailsResponse> MembersDetails(int clienId, ServiceLanguage language);
        Task<string> GenerateReferralCode(string msisdn);
        Task<ReferralCodeLog> GetAppliedLogForOrder(int orderId, string Code);
    }
}
