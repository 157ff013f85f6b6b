/*
 * Replaces a subscriber's SIM through the Huawei subscriber services API, with one retry for eSIM
 * orders. For an eSIM order, ActivateSimReplacement sends the change request itself. If the reply
 * carries either of two handled return codes, it picks a fresh eSIM, saves its ICCID on the order
 * and sends the request once more. Other SIM types go through the order Huawei service instead.
 * ChangeSubSIMReq strips the country code, looks up the current ICCID and posts the built message.
 * The overridden return-code check returns those two codes as normal responses rather than
 * failing, so ActivateSimReplacement can act on them.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.Enums;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.InventoryServices;
using TorroRex.Entities.Database.Models.SubscriberServices;
using TorroRex.Entities.Database.Models.XMLResponses.Common;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class SimReplacementService : BaseHuaweiService, ISimReplacementService
    {
        private readonly IPickEsimService _pickEsimService;
        private readonly ISubscriberHuaweiService _subscriberHuaweiService;
        private readonly IOtoOrderRepository _orderRepository;
        private readonly IHuaweiOrderService _orderHuaweiService;
        /// <summary>
        /// These two return codes are let through by ValidateReturnCode. RESOURCE_SOLD is later
        /// turned into the sold-SIM exception, and STATUS_IN_CORRECT into the product-type mismatch
        /// exception.
        /// </summary>
        public const string RESOURCE_SOLD = "1231000178";
        public const string STATUS_IN_CORRECT = "1231000149";

        public SimReplacementService(IServiceProvider serviceProvider, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, httpContextAccessor)
        {
            _subscriberHuaweiService = serviceProvider.GetSubscriberHuaweiService();
            _pickEsimService = serviceProvider.GetPickEsimService();
            _orderRepository = serviceProvider.GetOtoOrderRepository();
            _orderHuaweiService = serviceProvider.GetOrderHuaweiService();
        }

        public async Task<ChangeSubSIMRspMsg> ActivateSimReplacement(OtoOrder order)
        {
            ChangeSubSIMRspMsg response = null;
            List<string> errorsHandled = new List<string> { RESOURCE_SOLD, STATUS_IN_CORRECT };
            if (order.SimType == Entities.Enums.SimType.Esim)
            {
                response = await ChangeSubSIMReq(new ChangeSubSIMRequest(order));
                _logger.LogError("Call activate sim replacement for first time and response = "
                    , JsonSerializer.Serialize(response));
                // Only these two codes trigger the retry, and it happens at most once. A
                // base-profile eSIM is picked, its ICCID is written onto the order, and the order
                // is saved. That order is then used to build the second request.
                if (errorsHandled.Contains(response.RspHeader.ReturnCode))
                {
                    var esimResponse = await _pickEsimService.PickEsim(new PickESIMBody { ProfileType = (int)ProfileType.Base }, true);
                    order.ICCID = esimResponse.PickESimResponseBody.ICCID;
                    _logger.LogTrace("ICCID from pick eSIM for Activate sim Replacement: {iccid}", esimResponse.PickESimResponseBody.ICCID);
                    await _orderRepository.Update(order);
                    response = await ChangeSubSIMReq(new ChangeSubSIMRequest(order));
                }
            }
            else
                response = await _orderHuaweiService.ChangeSubSIMReq(new ChangeSubSIMRequest(order));
            if (response == null)
                throw new KSAException(KSAExceptionCode.Huawei_ActivateSimReplacementError);
            // A handled code that survives the retry, or comes from the single non-eSIM call,
            // becomes a specific exception here instead of being returned. Only success responses
            // reach the caller.
            if (errorsHandled.Contains(response.RspHeader.ReturnCode))
            {
                if (response.RspHeader.ReturnCode == RESOURCE_SOLD)
                    throw new KSAException(KSAExceptionCode.Huawei_SIM_HAS_BEEN_SOLD);
                else
                    throw new KSAException(KSAExceptionCode.Huawei_SIM_PRODUCT_TYPE_NOT_MATCH);
            }
            _logger.LogTrace("Calling ChangeSubSIMReq Successfully", JsonSerializer.Serialize(response));
            return response;
        }

        public async Task<ChangeSubSIMRspMsg> ChangeSubSIMReq(ChangeSubSIMRequest request)
        {
            if (request == null)
                throw new KSAException(KSAExceptionCode.Huawei_SIMInfoEmpty);
            // The stripped MSISDN is used both for the subscriber lookup and in the posted
            // message. OldICCID falls back to "0" when the lookup returns no result, no subscriber
            // or no ICCID.
            request.MSISDN = request.MSISDN.RemoveCountryCode();
            request.OldICCID = (await _subscriberHuaweiService.QuerySubscriberAllInfo(new QuerySubscriberAllInformationRequest(request.MSISDN, false)))?.Subscriber?.ICCID ?? "0";
            // The message built by HuaweiMessageBuilder is posted to the subscriber services
            // endpoint. Its return code then passes through the ValidateReturnCode override below.
            var result = await Post<ChangeSubSIM_Rsp, ChangeSubSIMRspMsg>("apiaccess/SubscriberServices/SubscriberServices", HuaweiMessageBuilder.ChangeSubSIMReq(request), "2", false, true, false);
            return result;
        }

        protected async override Task<string> ConstructRequestHeader(string timeType, bool isRequestedFromQueryAvailableNumbers = false)
        {
            string Operator;
            // Preproduction always uses the fixed preprod operator id. Otherwise only requests
            // from the available-numbers query add the operator id from settings. In every other
            // case the {8} slot is left empty.
            if (_settings.General.IsPreproduction())
                Operator = "<com:OperatorId>PreprodOperator</com:OperatorId>";
            else
                if (isRequestedFromQueryAvailableNumbers)
                Operator = " <com:OperatorId>" + _settings.Huawei.HuaweiQueryNumberPool + "</com:OperatorId>";
            else
                Operator = "";
            var version = _settings.Huawei.Version;
            // Each header gets a new transaction id from the random generator. ReqTime is local
            // time written year to second with no separators, for example 14:05:09 becomes the
            // digits 140509 at the end.
            var transactionId = await _randomGeneratorService.RandomId();
            string requestHeader =
                string.Format(@"<com:ReqHeader>
                        <com:Version>{0}</com:Version>
                        <com:TransactionId>{1}</com:TransactionId>
                        <com:Channel>{2}</com:Channel>
                        <com:PartnerId>{3}</com:PartnerId>
                        <com:ReqTime>{4}</com:ReqTime>
                        <com:TimeFormat>
                            <com:TimeType>{5}</com:TimeType>
                        </com:TimeFormat>
                        <com:AccessUser>{6}</com:AccessUser>
                        <com:AccessPassword>{7}</com:AccessPassword> 
                        {8}
                    </com:ReqHeader>",
                             version, transactionId,
                             _settings.Huawei.Channel,
                             _settings.Huawei.PartnerId,
                             DateTime.Now.ToString("yyyyMMddHHmmss"),
                             timeType,
                             _settings.Huawei.AccessUser,
                             _settings.Huawei.AccessPassword,
                             Operator
                             );
            return requestHeader;
        }
        protected override void ValidateReturnCode<P>(P response)
        {
            BaseResponseMessage baseResponse = response as BaseResponseMessage;
            // Success and the two handled codes skip base validation and come back as ordinary
            // responses. Any other code is logged with its message and then handed to the base
            // validation.
            if (baseResponse.RspHeader.ReturnCode != SUCCESS_CODE && baseResponse.RspHeader.ReturnCode != RESOURCE_SOLD && baseResponse.RspHeader.ReturnCode != STATUS_IN_CORRECT)
            {
                _logger.LogError("Unsuccessfull Huawei service response. Code: {code} Message: {message}", baseResponse?.RspHeader?.ReturnCode, baseResponse?.RspHeader?.ReturnMsg);
                base.ValidateReturnCode(response);
            }
        }
    }
}
