/*
 * Holds the roaming tips, terms and conditions, and auto-payment texts in Arabic and English. Both
 * read methods go through GetRoamingDetails, which takes the latest stored record and replaces any
 * missing field, or a missing record, with empty strings. They then wrap the result either as a
 * DTO or as a language-specific response. Update writes by id and inserts a new record when that
 * id is not found.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.HeroPackageModels;
using TorroRex.Entities.API.Models.Master.Request;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public class RoamingDetailsService : BaseService, IRoamingDetailsService
    {
        private readonly IRoamingDetailsRepository _roamingDetailsRepository;
        public RoamingDetailsService(
            IServiceProvider serviceProvider
            ) 
            : base(serviceProvider)
        {
            _roamingDetailsRepository = serviceProvider.GetRoamingDetailsRepository();
        }

        public async Task<RoamingDetailsDTO> Get()
        {
            var details = await GetRoamingDetails();

            return new RoamingDetailsDTO(details);
        }

        public async Task<RoamingDetailsResponse> GetDetails(ServiceLanguage language)
        {
            var details = await GetRoamingDetails();

            return new RoamingDetailsResponse(details, language);
        }

        /// <summary>
        /// Builds a detached copy rather than returning the repository entity, so when no record
        /// exists yet all six texts are empty strings and the result is never null.
        /// </summary>
        private async Task<RoamingDetails> GetRoamingDetails()
        {
            var roaming = await _roamingDetailsRepository.GetLatest();
            return new RoamingDetails
            {
                RoamingTipsAR = roaming?.RoamingTipsAR ?? string.Empty,
                RoamingTipsEN = roaming?.RoamingTipsEN ?? string.Empty,

                TermsAndConditionsAR = roaming?.TermsAndConditionsAR ?? string.Empty,
                TermsAndConditionsEN = roaming?.TermsAndConditionsEN ?? string.Empty,

                AutoPaymentAR = roaming?.AutoPaymentAR ?? string.Empty,
                AutoPaymentEN = roaming?.AutoPaymentEN ?? string.Empty
            };
        }

        public async Task Update(UpdateRoamingDetailsRequest request)
        {
            // A null request is rejected with General06 before any lookup.
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.General.General06);
            }

            // Reads use GetLatest while this write looks up request.Id, so an Id that matches no
            // record adds a new one instead of failing.
            var details = await _roamingDetailsRepository.Find(request.Id);

            if(details == null)
            {
                // On insert, null texts are stored as empty strings.
                await _roamingDetailsRepository.Add(new RoamingDetails
                {
                    RoamingTipsAR = request.RoamingTipsAR ?? "",
                    RoamingTipsEN = request.RoamingTipsEN ?? "",

                    TermsAndConditionsAR = request.TermsAndConditionsAR ?? "",
                    TermsAndConditionsEN = request.TermsAndConditionsEN ?? "",

                    AutoPaymentAR = request.AutoPaymentAR ?? "",
                    AutoPaymentEN = request.AutoPaymentEN ?? "",
                });

                return;
            }

            // On an existing record, the six texts are overwritten with the request values as
            // given and then saved.
            details.RoamingTipsAR = request.RoamingTipsAR;
            details.RoamingTipsEN = request.RoamingTipsEN;
            
            details.TermsAndConditionsAR = request.TermsAndConditionsAR;
            details.TermsAndConditionsEN = request.TermsAndConditionsEN;

            details.AutoPaymentAR = request.AutoPaymentAR;
            details.AutoPaymentEN = request.AutoPaymentEN;

            await _roamingDetailsRepository.Update(details);
        }
    }
}
