/*
 * Primary plan administration (create, update, delete, grid listing, totals and refresh) and
 * client-facing reads. Those reads cover plans offered at onboarding or to a given number, plan
 * details, a subscriber's current plan, balance details and the data behind a payment-type change.
 * GetCachedPrimaryPlans and GetCachedBluePlans return database PrimaryPlan entities rather than
 * DTOs.
 */
using TorroRex.Entities.API.Models.PrirenoJunior;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.PlanModels;
using TorroRex.Entities.API.Models.PlanModels.Base;
using TorroRex.Entities.API.Models.PlanModels.Mobile;
using TorroRex.Entities.API.Models.PlanModels.PrimaryPlans;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Mobile;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IPrimaryPlanService
    {
        Task<PrimaryPlanGridView> Create(CreatePrimaryPlanRequest plan);
        Task Update(UpdatePrimaryPlanRequest plan);
        Task<BaseListResponse<PrimaryPlanGridView>> GetAll(PrimaryPlanParameters parameters);
        Task<PrimaryPlanDetailsDto> GetPrimaryPlanDetails(int planId, int? clientId, ServiceLanguage language);
        Task<PrimaryPlansResponse> GetOnboardingPrimaryPlans(OnBoardingPrimaryPlanRequest parameters, ServiceLanguage language);
        /// <summary>
        /// GetPlanDetails has an id-only overload that returns the grid view and a language
        /// overload that returns the mobile response; GetPlanDetailsByOfferingId returns the grid
        /// view for an offering id string.
        /// </summary>
        Task<PrimaryPlanGridView> GetPlanDetails(int id);
        Task<PrimaryPlanResponse> GetPlanDetails(int id, ServiceLanguage language);
        Task<PrimaryPlanGridView> GetPlanDetailsByOfferingId(string offeringId);
        Task<PrimaryPlansResponse> GetAvailablePrimaryPlans(string msisdn, ServiceLanguage language);
        /// <summary>
        /// This overload adds an isBlue flag to the msisdn-and-language lookup.
        /// </summary>
        Task<PrimaryPlansResponse> GetAvailablePrimaryPlans(string msisdn, ServiceLanguage language, bool isBlue);
        Task Delete(int id);
        Task<BaseListResponse<OfferingDTO>> GetAllPrimaryOfferings();
        Task<TotalsBase> GetPlanTotals(PrimaryPlanParameters parameters);
        Task RefreshPrimaryPlans();
        Task<PrimaryPlanSubscribtionDetail> GetPrimaryPlanClientSubscribtion(string phoneNumber, ServiceLanguage language);
        Task<ClientBalanceDetail> GetClientBalanceDetail(string phoneNumber, string offeringId, int? clientId, ServiceLanguage language);
        Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans();
        /// <summary>
        /// Keyed by msisdn and language like GetAvailablePrimaryPlans, but named for plans of the
        /// opposite payment type.
        /// </summary>
        Task<PrimaryPlansResponse> GetOppositePaymentTypePrimaryPlans(string msisdn, ServiceLanguage language);
        Task<ChangePaymentTypeBalanceDetail> GetChangePaymentTypeOrderDetails(string phoneNumber, string offeringId, ServiceLanguage language);
        Task<IEnumerable<PrimaryPlan>> GetCachedBluePlans();
        Task<JuniorPopupRspDto> Popup(ServiceLanguage language);
    }
}
