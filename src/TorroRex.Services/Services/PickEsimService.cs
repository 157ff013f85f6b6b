/*
 * Requests an eSIM from the Huawei inventory service and creates single or multi-SIM sales orders
 * through the Huawei order service, using the HTTP posting helpers of BaseHuaweiService. PickEsim
 * retries the inventory call, then checks the last response with this class's ValidateReturnCode,
 * which lets a small set of return codes through and turns every other code into a KSAException.
 * The two header builders fill the XML ReqHeader that goes with each request. The new-pool header
 * uses the HuaweiNewPool settings for OperatorId, Channel and AccessUser; the standard header uses
 * the Huawei settings and adds an OperatorId only in some cases.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.CommitmentModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models.InventoryServices;
using TorroRex.Entities.Database.Models.OrderServices;
using TorroRex.Entities.Database.Models.XMLResponses.Common;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Each public method builds its XML body with HuaweiMessageBuilder and hands it to a base
    /// posting helper, which supplies the header and parses the reply into the response type.
    /// </summary>
    public class PickEsimService : BaseHuaweiService, IPickEsimService
    {
        /// <summary>
        /// Huawei return codes this service treats specially; the other codes it compares against
        /// are named by the base class.
        /// </summary>
        private const string SUCCESS_CODE = "0000";
        private const string RepetitiveRequest = "-999";
        private const string CustomerPending = "1211000471";
        private const string NoAvlEsimNumber = "1219999605";
        private const string PLAN_NOT_RELEASED_WITH_CURRENT_CHANNEL = "1221080107";
        private const string RESOURCE_DOES_NOT_BELONG_TO_THIS_DEPARTMENT = "1231000181";
        private const string ResourceReserved = "1231000298";
        public PickEsimService(IServiceProvider serviceProvider, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, httpContextAccessor)
        {
        }

        /// <summary>
        /// Returns the last response received, validated, or throws; isNewPool only changes the log
        /// line, since the call always passes true in that argument.
        /// </summary>
        public async Task<PickESimResponse> PickEsim(PickESIMBody pickESIMBody, bool isNewPool)
        {
            _logger.LogInformation(isNewPool ? "New Pool Get Pick Esim servcie" : "Old Pool Pick Esim servcie");

            PickESimResponse pickESimResponse = null;

            // Example: with PickESimNumberOfTries = 3 and every reply carrying NoAvlEsimNumber,
            // three calls are made and ValidateReturnCode then throws the NoAvlEsimNumber
            // exception.
            for (int i = 0; i < _settings.Huawei.PickESimNumberOfTries; i++)
            {
                try
                {
                    // Every attempt, the first one included, blocks the thread for 500 ms before
                    // posting.
                    Thread.Sleep(500);
                    pickESimResponse = await PostWithoutValidation<PickUpEsim_Rsp, PickESimResponse>("apiaccess/InventoryService/InventoryService", HuaweiMessageBuilder.PickUpEsim(pickESIMBody),
                    "2", false, true);

                    // Only this code leads to another attempt; any other reply, success or
                    // failure, ends the loop and goes to validation.
                    if (pickESimResponse?.RspHeader?.ReturnCode == NoAvlEsimNumber)
                    {
                        continue;
                    }

                    break;
                }
                catch (Exception ex)
                {
                    // If the post throws, pickESimResponse still holds whatever an earlier attempt
                    // returned.
                    _logger.LogError(ex, "Pick Esim attempt {attempt} failed", i + 1);

                    // An earlier response that already carries an ICCID ends the retries instead
                    // of asking for another eSIM.
                    if (pickESimResponse != null && pickESimResponse.PickESimResponseBody != null && !string.IsNullOrWhiteSpace(pickESimResponse.PickESimResponseBody.ICCID))
                    {
                        break;
                    }

                    // The exception is rethrown only when no attempt has produced a response and
                    // this is the last try; otherwise the loop goes on, or ends with the earlier
                    // response.
                    if (pickESimResponse == null && i == _settings.Huawei.PickESimNumberOfTries - 1)
                    {
                        throw;
                    }
                }
            }

            // Runs on the last response kept, so a failure on the final attempt still validates
            // the reply from an earlier one.
            ValidateReturnCode(pickESimResponse);

            return pickESimResponse;
        }

        /// <summary>
        /// The isNewPool argument goes straight through to Post; IsHyprid and commitment only
        /// affect the message body.
        /// </summary>
        public async Task<CreateSaleOrderRspMsg> CreateSalesOrder(CreateSaleOrderRequest request, CommitmentView commitment = null, bool IsHyprid = false, bool isNewPool = true)
            => await Post<CreateSaleOrder_Rsp, CreateSaleOrderRspMsg>("apiaccess/OrderServices/OrderServices", HuaweiMessageBuilder.CreateSaleOrderMessage(request, commitment, IsHyprid), "2", false, isNewPool, false);

        /// <summary>
        /// Passes true in the argument where CreateSalesOrder passes isNewPool.
        /// </summary>
        public async Task<CreateSaleOrderRspMsg> CreateMultiSimSalesOrder(CreateSaleOrderRequest request, string accountId)
           => await Post<CreateSaleOrder_Rsp, CreateSaleOrderRspMsg>("apiaccess/OrderServices/OrderServices", HuaweiMessageBuilder.CreateMultiSimSaleOrderMessage(request, accountId), "2", false, true, false);


        /// <summary>
        /// Returns silently for SUCCESS_CODE, RESOURCE_SOLD, STATUS_IN_CORRECT and CustomerPending;
        /// any other code is logged and thrown.
        /// </summary>
        protected override void ValidateReturnCode<P>(P response)
        {
            BaseResponseMessage message = response as BaseResponseMessage;

            if (message.RspHeader.ReturnCode != SUCCESS_CODE && message.RspHeader.ReturnCode != RESOURCE_SOLD && message.RspHeader.ReturnCode != STATUS_IN_CORRECT
                && message.RspHeader.ReturnCode != CustomerPending)
            {
                _logger.LogError("Unsuccessfull Huawei service response. Code: {code} Message: {message}", message?.RspHeader?.ReturnCode, message?.RspHeader?.ReturnMsg);

                // Maps each known failure code to its own KSAException code; an unlisted code
                // becomes ApiFailed.
                switch (message.RspHeader.ReturnCode)
                {
                    case RepetitiveRequest:
                        throw new KSAException(KSAExceptionCode.Huawei.RepetitiveRequest);
                    case CustomerPending:
                        throw new KSAException(KSAExceptionCode.Huawei.CustomerPending);
                    case NoAvlEsimNumber:
                        throw new KSAException(KSAExceptionCode.Huawei.NoAvlEsimNumber); ;
                    case ICCID_OR_IMSI_EMPTY:
                        throw new KSAException(KSAExceptionCode.Huawei.ICCID_OR_IMSI_EMPTY); ;
                    case NUMBER_DOES_NOT_EXIST:
                        throw new KSAException(KSAExceptionCode.Huawei.NUMBER_DOES_NOT_EXIST); ;
                    case PLAN_NOT_RELEASED_WITH_CURRENT_CHANNEL:
                        throw new KSAException(KSAExceptionCode.Huawei.PLAN_NOT_RELEASED_WITH_CURRENT_CHANNEL); ;
                    case RESOURCE_DOES_NOT_BELONG_TO_THIS_DEPARTMENT:
                        throw new KSAException(KSAExceptionCode.Huawei.RESOURCE_DOES_NOT_BELONG_TO_THIS_DEPARTMENT); ;
                    case ResourceReserved:
                        throw new KSAException(KSAExceptionCode.Huawei.ResourceReserved); ;
                    default:
                        throw new KSAException(KSAExceptionCode.Huawei.ApiFailed);
                } ;
            }
        }

        /// <summary>
        /// Builds the ReqHeader for new-pool requests, taking Version, PartnerId and AccessPassword
        /// from the Huawei settings and the rest from HuaweiNewPool.
        /// </summary>
        protected override async Task<string> ConstructNewRequestHeader(string timeType)
        {
            _logger.LogInformation("New Pool Pick Esim");

            // Unlike the standard header, the OperatorId element is always present here.
            var operatorId = " <com:OperatorId>" + _settings.HuaweiNewPool.OperatorId + "</com:OperatorId>";
            var version = _settings.Huawei.Version;
            var id = await _randomGeneratorService.RandomId();

            // TransactionId is a fresh RandomId for each header; ReqTime is local server time
            // written as year to seconds with no separators.
            return string.Format(@"<com:ReqHeader>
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
                </com:ReqHeader>", version, id, _settings.HuaweiNewPool.Channel, _settings.Huawei.PartnerId, DateTime.Now.ToString("yyyyMMddHHmmss"), timeType, _settings.HuaweiNewPool.AccessUser, _settings.Huawei.AccessPassword, operatorId);
        }

        /// <summary>
        /// Builds the standard ReqHeader from the Huawei settings, with the same field order and
        /// time format as the new-pool header.
        /// </summary>
        protected override async Task<string> ConstructRequestHeader(string timeType, bool isRequestedFromQueryAvailableNumbers = false)
        {

            // The preproduction check comes first, so in preproduction the fixed test operator is
            // used even for available-number queries; outside it, ordinary requests get an empty
            // slot and no OperatorId element.
            var operatorId = _settings.General.IsPreproduction() ? "<com:OperatorId>TestOperator</com:OperatorId>" : isRequestedFromQueryAvailableNumbers ? " <com:OperatorId>" + _settings.Huawei.HuaweiQueryNumberPool + "</com:OperatorId>" : "";
            var version = _settings.Huawei.Version;
            var id = await _randomGeneratorService.RandomId();


            return string.Format(@"<com:ReqHeader>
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
                    </com:ReqHeader>", version, id, _settings.Huawei.Channel, _settings.Huawei.PartnerId, DateTime.Now.ToString("yyyyMMddHHmmss"), timeType, _settings.Huawei.AccessUser, _settings.Huawei.AccessPassword, operatorId);

        }
    }
}
