/*
 * Declares an awaited contract for benefit sharing. It has admin create, update, delete, list and
 * totals members keyed by a current-user id, and a mobile region keyed by clientId and language.
 */
using TorroRex.Entities.API.Models.BenefitsSharing;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface ISharedBenefitsService
    {
        /// <summary>
        /// currentUser is an int passed apart from the request, for both Create and Update.
        /// </summary>
        Task<SharedBenefitResponse> Create(SharedBenefitRequest sharedBenefit, int currentUser);
        Task Update(UpdateSharedBenefitRequest updateValueAdded, int currentUser);
        Task Delete(int Id);
        Task<BaseListResponse<SharedBenefitResponse>> GetAll(SharedBenefitsParameters parameters);
        Task<SharedBenefitResponse> GetById(int id);
        Task<TotalsBase> GetSharedBenefitsTotals(SharedBenefitsParameters parameters);

        #region Mob Api
        Task<SharedBenefitValidationDTO> ValidateSharing(string phoneNumber, int clientId);
        Task<List<CurrentShareDTO>> GetCurrentShare(int clientId);
        Task<ShareBenefitsHistoryDTO> GetSharedBenefitsHistory(SharedBenefitsHistoryParameters parameters, int clientId, ServiceLanguage language);
        Task<List<BenefitDetails>> GetBenefitHistoryDetails(BenefitsHistoryRequest benefit, int clientId, ServiceLanguage language);
        /// <summary>
        /// The ActionStatus argument selects which details are requested, together with the phone
        /// number.
        /// </summary>
        Task<BenefitDetailsResponse> GetDetails(ActionStatus action, string phoneNumber, int clientId, ServiceLanguage language);
        Task ShareBenefits(ShareRequest shareRequest, int clientId, ServiceLanguage language);



        #endregion
    }
}
