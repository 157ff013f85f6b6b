/*
 * Fetches all line termination reasons through the repository and maps each one to a DTO holding
 * its id and its text in the requested language.
 */
using TorroRex.Entities.API.Models.ReferralCode.ResponseModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class LineTerminationReasonService : BaseService, ILineTerminationReasonService
    {
        readonly ILineTerminationReasonRepository _reasonRepository;
        public LineTerminationReasonService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            // The repository comes from the service provider via the ServiceExtensions helper, not
            // from a constructor parameter.
            _reasonRepository = ServiceExtensions.GetLineTerminationReasonRepository(serviceProvider);
        }

        public async Task<List<LineTerminationReasonDto>> GetReasons(ServiceLanguage language)
        {
            var reasons = await _reasonRepository.GetAll();
            var result = new List<LineTerminationReasonDto>();

            // If GetAll returns null, the caller gets an empty list instead of null.
            if(reasons != null)
            {
                foreach(var reason in reasons)
                {
                    // Any language other than English gets ReasonAr, so English is the only case
                    // that reads ReasonEn.
                    result.Add(new LineTerminationReasonDto()
                    {
                        reasonId = reason.Id,
                        reason = (language == ServiceLanguage.English ? reason.ReasonEn : reason.ReasonAr)
                    });
                }
            }

            return result;
        } 
    }
}
