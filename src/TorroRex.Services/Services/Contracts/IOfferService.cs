/*
 * Offer management for the admin side (add, update, fetch, delete, grid and totals) and mobile
 * reads that take a service language. It also covers the subscription actions a client triggers:
 * changing primary and supplementary offerings, subscribing to a new plan, and changing or
 * validating a payment type. Admin writes take a nullable user id, and client actions take a
 * client id.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.OfferModels.Models;
using TorroRex.Entities.API.Models.OfferModels.Requests;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Mobile;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IOfferService
    {
        Task<OfferModel> AddOffer(AddOfferRequest request, int? userId);
        Task<OfferModel> UpdateOffer(UpdateOfferRequest request, int? userId);
        Task<OfferModel> GetOffer(int id);
        Task Delete(int id);
        Task<BaseListResponse<OfferGridModel>> GetGrid(OfferParameters parameters);
        Task<TotalsBase> GetTotals(OfferParameters parameters);
        Task<MobileOfferModel> GetOfferForMobile(int id, ServiceLanguage language);
        Task<BaseListResponse<MobileOfferPreviewModel>> GetOffersForMobile(MobileOfferParameters parameters, ServiceLanguage language);
        Task<TotalsBase> GetMobileTotals(MobileOfferParameters parameters);
        /// <summary>
        /// Returns a string and takes a session token type, as ChangePaymentType does.
        /// NewPlanSubscription takes the same request type but returns a structured response
        /// instead.
        /// </summary>
        Task<string> ChangePrimaryOffering(ChangeOfferingRequest primaryOffering, int clientId, ServiceLanguage language, SessionTokenType sessionTokenType);
        Task<Entities.API.Models.ChangePrimaryOfferingResponse.SubscriptionInNewPlanResponse> NewPlanSubscription(ChangeOfferingRequest primaryOffering, int clientId, ServiceLanguage language);
        /// <summary>
        /// CallScreenCheckEligibility and language are both optional and default to null.
        /// </summary>
        Task<Entities.API.Models.HuaweiModels.ChangeSupplementaryOfferingResponseDTO> ChangeSupplementaryOffering(ChangeOfferingRequest supplementaryOffering, int clientId, bool? CallScreenCheckEligibility = null
                                                                                                           ,ServiceLanguage? language = null);
        Task ChangePaymentType(ChangePaymentTypeRequest changePaymentType, int clientId, ServiceLanguage language, SessionTokenType sessionTokenType);
        /// <summary>
        /// Unlike ChangePaymentType, this takes a nullable client id and no session token type.
        /// </summary>
        Task ValidateChangePaymentType(ValidateChangePaymentTypeRequest validateChangePayment, int? clientId, ServiceLanguage language);
    }
}
