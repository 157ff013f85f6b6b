/*
 * Builds Huawei order and SIM-change requests as XML messages and posts them through the inherited
 * Post method. Each public method rejects missing input, gets the message body from
 * HuaweiMessageBuilder, and posts it to the order or subscriber endpoint. The fifth argument to
 * Post carries the pool choice. The two overrides replace the base class's header builders: one
 * uses the new-pool settings and the other the default Huawei settings. ChangeSubSIMReq first
 * queries the subscriber so it can fill in the old ICCID before building its message.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.CommitmentModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models.OrderServices;
using TorroRex.Entities.Database.Models.SubscriberServices;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class HuaweiOrderService : BaseHuaweiService, IHuaweiOrderService
    {
        private readonly IEncryptionService _encryptionService;

        /// <summary>
        /// Used only by ChangeSubSIMReq, to look up the subscriber's current ICCID.
        /// </summary>
        private readonly ISubscriberHuaweiService _subscriberHuaweiService;
       
        /// <summary>
        /// Settings object taken in the constructor and read by both header builders.
        /// </summary>
        private readonly ConfigurationSettings _config;


        public HuaweiOrderService(IServiceProvider serviceProvider, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, httpContextAccessor)
        {
            _encryptionService                = serviceProvider.GetEncryptionService();
            _subscriberHuaweiService          = serviceProvider.GetSubscriberHuaweiService();
            _config =  serviceProvider.GetConfigurationSettings().Value;
        }

        /// <summary>
        /// Logs which pool is in use, then builds the message from the request, the optional
        /// commitment and the hybrid flag. The isNewPool value goes through to Post and defaults to
        /// true. A null request throws before anything is built or sent.
        /// </summary>
        public async Task<CreateSaleOrderRspMsg> CreateSalesOrder(CreateSaleOrderRequest request, CommitmentView commitment = null, bool IsHyprid = false, bool isNewPool = true)
        {
            _logger.LogInformation(isNewPool?"New Pool Create sales order ":"Old Pool Create sales order");
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.HuaweiRequestNotFound);
            }

            string message = HuaweiMessageBuilder.CreateSaleOrderMessage(request, commitment, IsHyprid);

            return await Post<CreateSaleOrder_Rsp, CreateSaleOrderRspMsg>("apiaccess/OrderServices/OrderServices", message, "2", false, isNewPool, false);
        }

        /// <summary>
        /// Multi-SIM variant of CreateSalesOrder whose message also carries accountId. The caller
        /// must choose the pool, because it has no default and no logging.
        /// </summary>
        public async Task<CreateSaleOrderRspMsg> CreateMultiSimSalesOrder(CreateSaleOrderRequest request, string accountId,bool isNewPool)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.HuaweiRequestNotFound);
            }

            string message = HuaweiMessageBuilder.CreateMultiSimSaleOrderMessage(request, accountId);

            return await Post<CreateSaleOrder_Rsp, CreateSaleOrderRspMsg>("apiaccess/OrderServices/OrderServices", message, "2",false,isNewPool,false);
        }

        /// <summary>
        /// A null or empty id throws. Unlike the sales-order calls, this one always passes false as
        /// Post's fifth argument. It returns only the RetrieveOrderList array from the response.
        /// </summary>
        public async Task<RetrievedOrders[]> RetrieveOrder(string orderId)
        {
            if (string.IsNullOrEmpty(orderId))
            {
                throw new KSAException(KSAExceptionCode.Huawei.HuaweiOrderIdMissing);
            }

            var response = await Post<RetrieveOrder_Rsp, RetrieveOrderRspMsg>("apiaccess/OrderServices/OrderServices", HuaweiMessageBuilder.CreateRetrieveOrderMessage(orderId), "2", false, false, false);

            return response.RetrieveOrderList;
        }

        public async Task<ChangeSubSIMRspMsg>  ChangeSubSIMReq(ChangeSubSIMRequest request)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.HuaweiRequestNotFound);
            }
            // The country code is removed first, so the subscriber lookup and the outgoing message
            // both use the stripped number.
            request.MSISDN = request.MSISDN.RemoveCountryCode();
            // If the lookup returns null, or has no subscriber or ICCID, OldICCID becomes the
            // string "0" instead of the call failing.
            request.OldICCID = (await _subscriberHuaweiService.QuerySubscriberAllInfo(new QuerySubscriberAllInformationRequest(request.MSISDN, false)))?.Subscriber?.ICCID  ?? "0";
            string message = HuaweiMessageBuilder.ChangeSubSIMReq(request);

            // Posts to the subscriber endpoint with true fixed as the fifth argument, so the
            // caller cannot choose the pool here.
            return await Post<ChangeSubSIM_Rsp, ChangeSubSIMRspMsg>("apiaccess/SubscriberServices/SubscriberServices", message, "2",false, true, false);
        }


        /// <summary>
        /// Channel, AccessUser and OperatorId come from the HuaweiNewPool section, while Version,
        /// PartnerId and AccessPassword still come from the Huawei section. ReqTime is local time
        /// written as 14 digits, year first and seconds last.
        /// </summary>
        protected override async Task<string> ConstructNewRequestHeader(string timeType)
        {
            _logger.LogInformation("New Pool activate numbers");
            string operatorId =$" <com:OperatorId>{_config.HuaweiNewPool.OperatorId}</com:OperatorId>";
            var Version = _config.Huawei.Version;
            // Each header gets a fresh transaction id from the random generator, so two requests
            // never reuse one header.
            var TransactionId = await _randomGeneratorService.RandomId();

            return $@"<com:ReqHeader>
                            <com:Version>{Version}</com:Version>
                            <com:TransactionId>{TransactionId}</com:TransactionId>
                            <com:Channel>{_config.HuaweiNewPool.Channel}</com:Channel>
                            <com:PartnerId>{_config.Huawei.PartnerId}</com:PartnerId>
                            <com:ReqTime>{DateTime.Now:yyyyMMddHHmmss}</com:ReqTime>
                            <com:TimeFormat>
                                <com:TimeType>{timeType}</com:TimeType>
                            </com:TimeFormat>
                            <com:AccessUser>{_config.HuaweiNewPool.AccessUser}</com:AccessUser>                            
                            <com:AccessPassword>{_config.Huawei.AccessPassword}</com:AccessPassword>
                                {operatorId}
                        </com:ReqHeader>";
        }

        /// <summary>
        /// Preproduction always sends the fixed PreprodOperator id. Otherwise, OperatorId appears
        /// only when the call comes from the available-number query, using HuaweiQueryNumberPool.
        /// In every other case the element is left out as an empty string.
        /// </summary>
        protected override async Task<string> ConstructRequestHeader(string timeType, bool isRequestedFromQueryAvailableNumbers = false)
        {
            string operatorId = _config.General.IsPreproduction()
                       ? "<com:OperatorId>PreprodOperator</com:OperatorId>"
                       : isRequestedFromQueryAvailableNumbers ? $" <com:OperatorId>{_config.Huawei.HuaweiQueryNumberPool}</com:OperatorId>" : "";
            var Version = _config.Huawei.Version;
            var TransactionId = await _randomGeneratorService.RandomId();
            return $@"<com:ReqHeader>
                            <com:Version>{Version}</com:Version>
                            <com:TransactionId>{TransactionId}</com:TransactionId>
                            <com:Channel>{_config.Huawei.Channel}</com:Channel>
                            <com:PartnerId>{_config.Huawei.PartnerId}</com:PartnerId>
                            <com:ReqTime>{DateTime.Now:yyyyMMddHHmmss}</com:ReqTime>
                            <com:TimeFormat>
                                <com:TimeType>{timeType}</com:TimeType>
                            </com:TimeFormat>
                            <com:AccessUser>{_config.Huawei.AccessUser}</com:AccessUser>
                            <com:AccessPassword>{_config.Huawei.AccessPassword}</com:AccessPassword>
                            {operatorId}
                        </com:ReqHeader>";
        }
    }
}
