/*
 * Declares a single awaited lookup of referral terms for a language.
 */
using TorroRex.Entities.API.Models.ReferralCode.ResponseModels;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IReferralCodeTermsService
    {
        Task<ReferralCodeTermsRsp> GetTerms(ServiceLanguage language);
    }
}
