/*
 * Exposes calls to an external gateway. Each method passes its request object to a send helper
 * from the base class, together with a relative path or URL and an auth token taken from
 * configuration, and returns the typed reply. Charge and Refund share the same helper, token and
 * request type. GetOffers wraps its reply in OffersForYouDTO. Eligibility checks and push
 * notifications each go through their own helper, token or configured URL.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.ITGModels;
using TorroRex.Entities.API.Models.MappingModels;
using TorroRex.Entities.API.Models.PromoOffersModels;
using TorroRex.Entities.API.Models.UserModels;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public class ITGService : BaseITGService, IITGService
    {
        public ITGService(IServiceProvider serviceProvider) : base(serviceProvider)
        {

        }

        public async Task<BaseITGResponse> Charge(ChargeRequest chargeRequest)
        {
            return await SendAsyncICT<ChargeRequest, BaseITGResponse>(HttpMethod.Post,
                "ITG/ICT/Charge",
                Configurations.ITG.ICT_QUAVORIAAuthToken,
                chargeRequest);
        }

        public async Task<BaseITGResponse> Refund(ChargeRequest refundRequest)
        {
            return await SendAsyncICT<ChargeRequest, BaseITGResponse>(HttpMethod.Post,
                "ITG/ICT/Refund",
                Configurations.ITG.ICT_QUAVORIAAuthToken,
                refundRequest);
        }
        
        public async Task<OffersForYouDTO> GetOffers(GetOffersRequest request)
        {
            // The caller's Msisdn is appended straight onto the path, and no body is sent (null)
            // because this is a GET.
            return new OffersForYouDTO(await SendAsync<GetOffersRequest, OffersForYouResponse>(HttpMethod.Get,
                    "ITG/QUAVORIA/GetOffers/" + request.Msisdn,
                    Configurations.ITG.Offers_QUAVORIAAuthToken,
                    null));
        }

        public async Task<BaseITGResponse> CheckPostpaidEligibility(PostpaidEligibilityRequest EligibilityRequest)
        {
            // The path ends with a trailing slash, and the request goes through the separate
            // eligibility send helper.
            return await SendAsyncElgibility<PostpaidEligibilityRequest, BaseITGResponse>(HttpMethod.Post,
                "ITG/QUAVORIA/checkPostpaidEligibility/",
                Configurations.ITG.QUAVORIA_Auth_Token,
                EligibilityRequest);
        }

        public async Task<BaseITGResponse> SendPushNotification(PushNotificationRequest request)
        {
            return await SendAsync<PushNotificationRequest, BaseITGResponse>(HttpMethod.Post,
                  Configurations.ITG.PushNotificationUrl,
                  Configurations.ITG.PushNotificationToken,
                  request);
        }
    }
}
