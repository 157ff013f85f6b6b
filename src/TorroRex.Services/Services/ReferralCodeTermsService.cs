/*
 * Returns the referral code terms text in the caller's language. The text comes from a single
 * repository record that holds an English field and an Arabic field.
 */
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Entities.API.Models.ReferralCode.ResponseModels;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class ReferralCodeTermsService : BaseService, IReferralCodeTermsService
    {
        private readonly IReferralCodeTermsRepository _TermsgRepository;
        public ReferralCodeTermsService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _TermsgRepository = serviceProvider.GetReferralCodeTermsRepository();
        }
        public async Task<ReferralCodeTermsRsp> GetTerms(ServiceLanguage language)
        {
            var terms = await _TermsgRepository.Get();
            if (terms != null)
            {
                // ServiceLanguage.English selects TermsEn, and every other language value falls
                // through to TermsAr.
                return new ReferralCodeTermsRsp
                {
                    terms = (language == ServiceLanguage.English) ? terms.TermsEn : terms.TermsAr
                };
            }
            // Reached when the repository gives no record, so callers receive null rather than an
            // empty response.
            return null;
        }
    }
}
