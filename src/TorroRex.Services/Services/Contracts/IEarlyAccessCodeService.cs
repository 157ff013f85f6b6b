/*
 * Covers early access codes: paged listing and totals that share one parameter type, admin add and
 * update, a mobile request-and-verify pair, and a store import from an uploaded form file.
 */
using Microsoft.AspNetCore.Http;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.EarlyAccessCodeModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IEarlyAccessCodeService
    {
        Task<BaseListResponse<EarlyAccessCodeDTO>> GetAll(EarlyAccessCodeParameters parameters);
        Task<TotalsBase> GetTotals(EarlyAccessCodeParameters parameters);
        Task Update(UpdateEarlyAccessCodeModel updateModel);
        /// <summary>
        /// RequestAccessCode returns nothing to the caller; a result comes back only from
        /// VerifyAccessCode, which takes a separate passcode model.
        /// </summary>
        Task RequestAccessCode(MobileEarlyAccessCodeModel codeModel, ServiceLanguage language);
        Task<VerifyPasscodeDTO> VerifyAccessCode(MobilePasscodeModel passcodeModel);
        Task<EarlyAccessCodeDTO> Get(int id);
        Task<EarlyAccessCodeDTO> Add(CreateAccessCodeModel accessCodeModel);
        Task ImportStores(IFormFile file);
    }
}
