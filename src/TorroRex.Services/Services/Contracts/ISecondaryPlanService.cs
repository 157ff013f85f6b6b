/*
 * Declares the awaited contract for secondary plans. It covers mobile plan lists by MSISDN or
 * primary plan, admin create, update, delete, list and totals, offering lookups, balance details,
 * an XLS import and retention offers. The list and totals members take the same parameters,
 * roaming flag and plan types, so a paged grid and its totals can be requested with matching
 * filters.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.PlanModels;
using TorroRex.Entities.API.Models.PlanModels.Base;
using TorroRex.Entities.API.Models.PlanModels.Categories;
using TorroRex.Entities.API.Models.PlanModels.Mobile;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.Plan;
using TorroRex.Repositories.Base.Contracts;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface ISecondaryPlanService
    {
        Task<BaseListResponse<AddonsMobile>> GetAvailableSecondaryPlans(string msisdn, ServiceLanguage language, bool isDataPlan = false);
        Task<SecondaryPlansResponse> GetOnBoardingSecondaryPlan(PaymentType paymentType, ServiceLanguage language, int? clientId);
        Task<BaseListResponse<RoamingPlansMobile>> GetAvailableRoamingPlans(string msisdn, int? clientId, ServiceLanguage language);
        Task<SecondaryPlanDTO> Create(CreateSecondaryPlanRequest plan);
        Task Update(UpdateSecondaryPlanRequest plan);
        /// <summary>
        /// planTypes is a params array, so callers may pass zero, one or several plan types inline.
        /// GetPlanTotals takes the same arguments.
        /// </summary>
        Task<BaseListResponse<SecondaryPlanGridView>> GetAllPlans(SecondaryPlanParameters parameters, bool isRoaming, params Entities.Enums.Plan.PlanType[] planTypes);
        /// <summary>
        /// This overload returns the admin DTO. The overload at the end of the interface adds a
        /// language and returns a SecondaryPlanResponse instead.
        /// </summary>
        Task<SecondaryPlanDTO> GetPlanDetails(int id);
        Task<BaseListResponse<OfferingDTO>> GetAllSecondaryOfferings();
        Task<TotalsBase> GetPlanTotals(SecondaryPlanParameters parameters, bool isRoaming, params Entities.Enums.Plan.PlanType[] planTypes);
        Task Delete(int id);
        /// <summary>
        /// promoCode is optional and defaults to null.
        /// </summary>
        Task<SecondaryPlanDetailsDto> GetSecondaryPlanDetails(int planId, int? clientId, ServiceLanguage language, string promoCode = null);
        Task<BaseListResponse<CategoryDTO>> GetCategoriesForSecondaryPlans(string msisdn, ServiceLanguage serviceLanguage);
        Task RefreshSecondaryPlans();
        Task<string> GetOfferingId(int? planId);
        /// <summary>
        /// discountedSecondaryPlanPrice is optional and defaults to null, so callers can leave it
        /// out when no discounted price applies.
        /// </summary>
        Task<ClientBalanceDetail> GetClientBalanceDetail(string phoneNumber, string offeringId, int? clientId, ServiceLanguage language, decimal? discountedSecondaryPlanPrice = null);
        Task<IEnumerable<SecondaryPlan>> GetCachedSecondaryPlans();
        Task<IEnumerable<SecondaryPlan>> GetSecondaryPlanByType(PlanType planType);
        Task<SecondaryPlan> GetPlanByOfferId(string offerId);
        /// <summary>
        /// Takes an uploaded file as an ASP.NET Core IFormFile, so it is meant to be called with a
        /// file from an HTTP request.
        /// </summary>
        Task ImportBTLOffersXLS(Microsoft.AspNetCore.Http.IFormFile file);
        /// <summary>
        /// This variant starts from a PrimaryPlan object rather than an MSISDN. isDataPlan defaults
        /// to false, as in GetAvailableSecondaryPlans.
        /// </summary>
        Task<BaseListResponse<AddonsMobile>> GetAvailableSecondaryPlansByPrimaryPlan(PrimaryPlan primaryPlan, ServiceLanguage language, bool isDataPlan = false);
        Task<SecondaryPlanResponse> GetPlanDetails(int id, ServiceLanguage language);
        
        /// <summary>
        /// Gets available retention offers for an existing subscriber based on their segment
        /// </summary>
        Task<List<RetentionOfferDto>> GetRetentionOffersAsync(string msisdn, int? clientId, ServiceLanguage language);
        
        /// <summary>
        /// Gets balance details for a retention offer by segment offer ID
        /// </summary>
        Task<ClientBalanceDetail> GetRetentionOfferBalanceDetail(string msisdn, int? clientId, string segmentOfferId, ServiceLanguage language);
    }
}
