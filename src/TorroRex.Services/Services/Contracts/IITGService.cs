/*
 * Charge, refund, postpaid eligibility and push notification calls, each returning a
 * BaseITGResponse, plus an offers lookup that returns OffersForYouDTO.
 */
using TorroRex.Entities.API.Models.ITGModels;
using TorroRex.Entities.API.Models.PromoOffersModels;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IITGService
    {
        Task<BaseITGResponse> Charge(ChargeRequest chargeRequest);
        /// <summary>
        /// Refund takes the same ChargeRequest type as Charge.
        /// </summary>
        Task<BaseITGResponse> Refund(ChargeRequest refundRequest);
        Task<OffersForYouDTO> GetOffers(GetOffersRequest request);
        Task<BaseITGResponse> CheckPostpaidEligibility(PostpaidEligibilityRequest eligibilityRequest);
        Task<BaseITGResponse> SendPushNotification(PushNotificationRequest request);

    }
}
