/*
 * Wraps five subscriber operations of a Huawei backend that all follow one pattern. Each call
 * checks its input and strips the country code from the number. It then builds a request message
 * with HuaweiMessageBuilder and sends it through the inherited Post to the same SubscriberServices
 * endpoint, passing "2" as the last argument. Post's first type argument is the response envelope
 * type, and the second is the inner message type handed back to the caller. Configuration and HTTP
 * handling sit in BaseHuaweiService, which receives the service provider and HTTP context
 * accessor.
 */
using Microsoft.AspNetCore.Http;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models.SubscriberServices;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using System;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class SubscriberHuaweiService : BaseHuaweiService, ISubscriberHuaweiService
    {
        public SubscriberHuaweiService(IServiceProvider serviceProvider, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, httpContextAccessor)
        {

        }

        /// <summary>
        /// This works on the caller's request object, so after the call the caller sees
        /// request.PhoneNumber with the country code removed.
        /// </summary>
        public async Task<ChangeSubInfoRspMsg> ChangeSubscriberInformation(ChangeSubscriberInformation request)
        {
            if (request == null)
            {
                // Shares the QuerySubInfo input error code, so a caller cannot tell from the code
                // which operation rejected the input.
                throw new KSAException(KSAExceptionCode.Huawei.HuaweiQuerySubInfoInputInvalid);
            }

            request.PhoneNumber = request.PhoneNumber.RemoveCountryCode();

            // The message builder reads the already normalized PhoneNumber from the request, so
            // the strip step must stay before this call.
            var response = await Post<ChangeSubscriberInformation_Rsp, ChangeSubInfoRspMsg>("apiaccess/SubscriberServices/SubscriberServices", 
                                                                                        HuaweiMessageBuilder.QueryChangeSubscriberInformationMessage(request), "2");

            return response;
        }

        public async Task<QueryEntityIdsRspMsg> QueryEntityIds(string serviceNumber)
        {
            if (string.IsNullOrEmpty(serviceNumber))
            {
                // Only null or empty strings are rejected; a whitespace-only number passes on to
                // RemoveCountryCode.
                throw new KSAException(KSAExceptionCode.Huawei.HuaweiQueryEntityIdsInputInvalid);
            }

            serviceNumber = serviceNumber.RemoveCountryCode();

            var response = await Post<QueryEntityIds_Rsp, QueryEntityIdsRspMsg>("apiaccess/SubscriberServices/SubscriberServices", 
                                                                    HuaweiMessageBuilder.QueryEntityIdsMessage(serviceNumber), "2");

            return response;
        }

        public async Task<QuerySubAllInfoRspMsg> QuerySubscriberAllInfo(QuerySubscriberAllInformationRequest request)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.HuaweiQuerySubInfoInputInvalid);
            }

            // As in ChangeSubscriberInformation, this rewrites the number on the caller's request
            // object before the message is built from it.
            request.PhoneNumber = request.PhoneNumber.RemoveCountryCode();

            var response = await Post<QuerySubscriberAllInfomation_Rsp, QuerySubAllInfoRspMsg>("apiaccess/SubscriberServices/SubscriberServices", 
                                                                HuaweiMessageBuilder.QuerySubscriberAllInformationMessage(request), "2");

            return response;
        }

        public async Task<QuerySubInfoRspMsg> QuerySubInfo(string phoneNumber)
        {
            // The null or empty check comes before normalization, so RemoveCountryCode never
            // receives a null number here.
            if (String.IsNullOrEmpty(phoneNumber))
            {
                throw new KSAException(KSAExceptionCode.Huawei.HuaweiQuerySubInfoInputInvalid);
            }

            phoneNumber = phoneNumber.RemoveCountryCode();

            var response = await Post<QuerySubInfo_Rsp, QuerySubInfoRspMsg>("apiaccess/SubscriberServices/SubscriberServices", HuaweiMessageBuilder.QuerySubInfoMessage(phoneNumber), "2");

            return response;
        }

        public async Task<QueryMNPOrderRspMsg> QueryMNPOrder(string phoneNumber)
        {
            if (String.IsNullOrEmpty(phoneNumber))
            {
                // Reuses the QuerySubInfo input error code for an invalid MNP order query.
                throw new KSAException(KSAExceptionCode.Huawei.HuaweiQuerySubInfoInputInvalid);
            }

            phoneNumber = phoneNumber.RemoveCountryCode();

            var response = await Post<QueryMNPOrder_Rsp, QueryMNPOrderRspMsg>("apiaccess/SubscriberServices/SubscriberServices", HuaweiMessageBuilder.QueryMNPOrderMessage(phoneNumber), "2");

            return response;
        }
    }
}
