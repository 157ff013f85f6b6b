/*
 * Declares an asynchronous contract for listing promotional offers, applying and redeeming promo
 * codes, changing offerings and managing promotions, keyed by client id and subscriber number.
 * Each member returns a Task, so callers must await it. Both validation methods return an
 * OffersPromoLog, which links the validate and complete steps of the promo path.
 */
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OfferModels.Requests;
using TorroRex.Entities.Database;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IPromoOffersService
    {
        Task<PromoOffersDTO> GetOffers(int clientId, string msisdn, ServiceLanguage language);
        Task<OffersPromoLog> ValidateOfferForChangeOffering(int clientId, string msisdn, string offerId);
        /// <summary>
        /// Unlike the promo path, completing an offer change takes the client id instead of an
        /// OffersPromoLog.
        /// </summary>
        Task CompleteChangeSuppOfferingForOffer(ChangeOfferingRequest supplementaryOffering, int clientId);
        Task<PromoOffersDTO> ApplyPromoCode(RedeemPromoCodeRequest request, int clientId, ServiceLanguage language);
        Task RedeemCode(RedeemPromoCodeRequest request, int clientId);
        Task<OffersPromoLog> ValidatePromoForChangeOffering(int clientId, string msisdn, string promoCode, string offeringId);
        /// <summary>
        /// Accepts the OffersPromoLog type that both validation methods return, in place of a
        /// client id.
        /// </summary>
        Task CompleteChangeOfferingForPromo(ChangeOfferingRequest request, OffersPromoLog log);
        Task AddPromotions(Entities.API.Models.PromoOffersModels.InsertPromotionRequest request);
        Task DeleteRedeemedPromo(int clientId, string msisdn, string secondaryOfferingId);
        Task<decimal> GetPromoDiscount(string msisdn, string secondaryOfferingId);
    }
}
