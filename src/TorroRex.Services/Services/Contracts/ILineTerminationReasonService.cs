/*
 * Returns line termination reasons as a list of DTOs for a given service language.
 */
using TorroRex.Entities.API.Models.ReferralCode.ResponseModels;
using TorroRex.Entities.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface ILineTerminationReasonService
    {
        Task<List<LineTerminationReasonDto>> GetReasons(ServiceLanguage language);
    }
}
