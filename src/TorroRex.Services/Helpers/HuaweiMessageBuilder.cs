/*
 * Builds XML request bodies, as strings, for a telecom backend's inventory, customer, subscriber,
 * offering, recharge, billing, account, order, trouble-ticket, call-screen, friends-and-family and
 * resource-sharing operations. Each public method fills a fixed template from its arguments by
 * string interpolation, string.Format or concatenation, then returns the text. Many templates
 * carry an [ACCESSINFO] marker. ConstructMessageWithAccessInfo swaps that marker for a subscriber
 * AccessInfo block built by ConstructAccessInfo, or for nothing when no object id is given. Every
 * template keeps a [REQUESTHEADER] marker that no method here replaces. Sale orders take a longer
 * path: the public overloads build account fragments and hand them to the private
 * CreateSaleOrderMessage, which assembles the whole order.
 */
using TorroRex.Common.Helpers;
using TorroRex.Entities.API.Models.CommitmentModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.HuaweiModels.Common;
using TorroRex.Entities.API.Models.SimUsageModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

namespace TorroRex.Services.Helpers
{
    /// <summary>
    /// All members are static and the only fields are string constants, so the builders keep no
    /// state between calls and no call depends on an earlier one.
    /// </summary>
    public static class HuaweiMessageBuilder
    {
        /// <summary>
        /// Namespace URIs bound to the prefixes declared on each template's root element.
        /// XML_COMMON is bound to the com prefix used by shared child elements such as
        /// ObjectIdType, ObjectId, OfferingId and the paging and time fields.
        /// </summary>
        private const string XML_COMMON = @"http://www.huawei.com/bss/soaif/interface/common/";
        private const string XML_INVENTORY_SERVICE = @"http://www.huawei.com/bss/soaif/interface/InventoryService/";
        private const string XML_CUSTOMER_SERVICE = @"http://www.huawei.com/bss/soaif/interface/CustomerService/";
        private const string XML_SUBSCRIBER_SERVICE = @"http://www.huawei.com/bss/soaif/interface/SubscriberService/";
        private const string XML_ORDER_SERVICE = @"http://www.huawei.com/bss/soaif/interface/OrderService/";
        private const string XML_UTILITY_SERIVCE = @"http://www.huawei.com/bss/soaif/interface/UtilityService/";
        private const string XML_OFFERING_SERVICE = @"http://www.huawei.com/bss/soaif/interface/OfferingService/";
        private const string XML_RECHARGE_SERVICE = @"http://www.huawei.com/bss/soaif/interface/RechargeService/";
        private const string XML_BILLING_SERVICE = @"http://www.huawei.com/bss/soaif/interface/BillingService/";
        private const string XML_ACCOUNT_SERVICE = @"http://www.huawei.com/bss/soaif/interface/AccountService/";
        private const string XML_PROMOTION_SERVICE = @"http://www.huawei.com/bss/soaif/interface/PromotionService/";
        private const string XML_CALLSCREEN_SERVICE = @"http://www.huawei.com/bss/soaif/interface/CallScreenService/";
        /// <summary>
        /// These three URIs are used together only by the two resource-relation builders, which
        /// bind them to the bcs, cbs and bcc prefixes.
        /// </summary>
        private const string XML_BCS_SERVICE = @"http://www.huawei.com/bme/cbsinterface/bcservices";
        private const string XML_COMMON_CBS = @"http://www.huawei.com/bme/cbsinterface/cbscommon";
        private const string XML_COMMON_BCC = @"http://www.huawei.com/bme/cbsinterface/bccommon";
        private const string XML_FNF_SERVICE = @"http://www.huawei.com/bss/soaif/interface/FNFService/";

        public static string QueryInvoiceMessage(QueryInvoiceRequest request)
        {
            // The start is DateTime.MinValue, so the query window reaches back as far as the date
            // type allows. The conversion helper decides how that extreme value is written.
            var startDateString = ConversionHelper.DateTimeToHuaweiDate(DateTime.MinValue);
            // The end is the current UTC time, read once per call, so two builds of the same
            // request differ in this field.
            var endDateString = ConversionHelper.DateTimeToHuaweiDate(DateTime.UtcNow);

            var message = $@"<bil:QueryInvoiceReqMsg xmlns:bil=""{XML_BILLING_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                [ACCESSINFO]
                <bil:TimePeriod>
                    <com:StartTime>{startDateString}</com:StartTime>
                    <com:EndTime>{endDateString}</com:EndTime>
                </bil:TimePeriod>
            </bil:QueryInvoiceReqMsg>";

            // The enum is cast to byte, so its numeric value is written rather than its name. This
            // tag is not part of the template: it is passed on as additionalFields and ends up
            // inside the AccessInfo block.
            var paymentTypeTag = $"<bil:PaymentType>{(byte)request.PaymentType}</bil:PaymentType>";

            // The trailing positional argument follows a named one that sits in its own position,
            // which C# accepts. If PhoneNumber is null or empty, the whole AccessInfo block is
            // dropped, and the PaymentType tag goes with it.
            return ConstructMessageWithAccessInfo(message, "bil", request.PhoneNumber, objectIdType: ObjectIdType.ServiceNbr, paymentTypeTag);
        }

        public static string QueryUnbilledAmountMessage(UnbilledAmountRequest request)
        {

            var message = $@"<bil:QueryUnbilledAmountReqMsg xmlns:bil=""{XML_BILLING_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                [ACCESSINFO]
            </bil:QueryUnbilledAmountReqMsg>";

            // PaymentType is optional here. Without a value the tag is null, and
            // ConstructAccessInfo writes an empty string in its slot inside AccessInfo.
            var paymentTypeTag = request.PaymentType != null ? $"<bil:PaymentType>{(byte)request.PaymentType.Value}</bil:PaymentType>" : null;

            return ConstructMessageWithAccessInfo(message, "bil", request.PhoneNumber, objectIdType: ObjectIdType.ServiceNbr, paymentTypeTag);
        }

        public static string QueryCDRMessage(QueryCDRRequest request)
        {
            // Unlike the usage-filter overload, this one selects records by bill cycle, not by a
            // time window. The three paging values are copied from the request unchecked.
            var message = $@"<bil:QueryCDRReqMsg xmlns:bil=""{XML_BILLING_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                    [REQUESTHEADER]
                    [ACCESSINFO]
                <bil:BillCycleId>{request.BillCycleId}</bil:BillCycleId>
                <bil:PagingInfo>
                    <com:TotalRowNum>{request.TotalRowNum}</com:TotalRowNum>
                    <com:BeginRowNum>{request.BeginRowNum}</com:BeginRowNum>
                    <com:FetchRowNum>{request.FetchRowNum}</com:FetchRowNum>
                </bil:PagingInfo>
            </bil:QueryCDRReqMsg>";

            // Same optional PaymentType handling as the unbilled-amount query: with no value, no
            // tag is sent.
            var paymentTypeTag = request.PaymentType != null ? $"<bil:PaymentType>{(byte)request.PaymentType.Value}</bil:PaymentType>" : null;

            return ConstructMessageWithAccessInfo(message, "bil", request.PhoneNumber, objectIdType: ObjectIdType.ServiceNbr, paymentTypeTag);
        }
        /// <summary>
        /// Overload for usage filters. It asks for records in a time window with fixed paging and
        /// addresses the subscriber by MSISDN.
        /// </summary>
        public static string QueryCDRMessage(SimUsageFilterRequest request)
        {

            // StartTime is required. Reading .Value on an empty Nullable<DateTime> throws
            // InvalidOperationException before any XML is built.
            var fromDate = ConversionHelper.DateTimeToHuaweiDate(request.StartTime.Value);
            // With no EndTime the window is StartTime plus 24 hours. A given EndTime is used as
            // is, with no check against StartTime.
            var toDate = ConversionHelper.DateTimeToHuaweiDate(request.EndTime == null ? request.StartTime.Value.AddDays(1) : request.EndTime.Value);


            // Paging is fixed: start at row 0, fetch 100 rows, and send 99999999 as the total row
            // count. Only that first slice of records is requested per call.
            var message = $@"<bil:QueryCDRReqMsg xmlns:bil=""{XML_BILLING_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                    [REQUESTHEADER]
                    [ACCESSINFO]
                <bil:TimePeriod>
                    <com:StartTime>{fromDate}</com:StartTime>
                    <com:EndTime>{toDate}</com:EndTime>
                </bil:TimePeriod>
                <bil:PagingInfo>
                    <com:TotalRowNum>99999999</com:TotalRowNum>
                    <com:BeginRowNum>0</com:BeginRowNum>
                    <com:FetchRowNum>100</com:FetchRowNum>
                </bil:PagingInfo>
            </bil:QueryCDRReqMsg>";

            // No extra fields are passed, so the AccessInfo block holds only the object id type
            // and the MSISDN.
            return ConstructMessageWithAccessInfo(message, "bil", request.MSISDN, objectIdType: ObjectIdType.ServiceNbr);
        }
        /// <summary>
        /// Addresses the bill by account id and bill cycle rather than by subscriber. No
        /// [ACCESSINFO] marker is used, and the template is returned exactly as interpolated.
        /// </summary>
        public static string QueryHistoryBillFileMesage(QueryHistoryBillFileRequest request)
        {
            // The AdditionalProperty Code and Value are both the literal 1 on every call.
            var fileMessage = $@"<acc:QueryHistoryBillFileReqMsg xmlns:acc=""{XML_ACCOUNT_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                    [REQUESTHEADER]
                     <acc:AccountId>{request.AccountId}</acc:AccountId>        
                    <acc:BillCycleId>{request.BillCycleId}</acc:BillCycleId>       
                    <acc:AdditionalProperty>
                           <com:Code>1</com:Code>
                                 <!--Optional:-->
                         <com:Value>1</com:Value>
                    </acc:AdditionalProperty>
                 </acc:QueryHistoryBillFileReqMsg>";
            return fileMessage;

        }

        /// <summary>
        /// Builds a number-search request. simType decides the item code, the default pattern,
        /// whether the tier tag is sent and how a count of 20 is treated; isStagingEnv can override
        /// the item code.
        /// </summary>
        public static string AvailableNumberMessage(BrireroSimType simType, string pattern, NumberTiers? numberLevel, int count, bool isStagingEnv = false)
        {
            // NumberLevel is left out for Green SIMs and whenever no tier is given. Otherwise the
            // tier's numeric value is written; a tier whose enum value is 3 gives a NumberLevel of
            // 3.
            var levelString = simType == BrireroSimType.Green || numberLevel == null ? "" : $"<inv:NumberLevel>{(byte)numberLevel}</inv:NumberLevel>";

            // Only the exact pair Green and 20 is rewritten, to 1. Green with 5 stays 5, and Blue
            // with 20 stays 20.
            count = simType == BrireroSimType.Green && count == 20 ? 1 : count;
            // Blue maps to item code MSISDN; every other SIM type, Green included, maps to
            // MSISDN2.
            var typeCode = simType == BrireroSimType.Blue ? "<inv:ItemCode>MSISDN</inv:ItemCode>" : "<inv:ItemCode>MSISDN2</inv:ItemCode>";
            // In a staging environment the item code is MSISDN whatever simType says, overriding
            // the choice just made.
            typeCode = isStagingEnv ? "<inv:ItemCode>MSISDN</inv:ItemCode>" : typeCode;

            string matchingPattern;

            // A caller pattern is escaped with SecurityElement.Escape and wrapped in % on both
            // sides. For example, 55& becomes %55&amp;%.
            if (!string.IsNullOrEmpty(pattern))
            {
                matchingPattern = $"<inv:Pattern>%{SecurityElement.Escape(pattern)}%</inv:Pattern>";
            }
            else
            {
                // Without a pattern, the default is 8% for Green and 5% for every other type.
                // Unlike a caller pattern, this one has a % only at the end.
                matchingPattern = simType == BrireroSimType.Green ? "<inv:Pattern>8%</inv:Pattern>" : "<inv:Pattern>5%</inv:Pattern>";
            }

            // string.Format fills the numbered slots: {2} is the item code, {3} the pattern, {4}
            // the tier tag or an empty string, and {5} the possibly adjusted count.
            return string.Format(@"<inv:QueryAvailableNumberReqMsg xmlns:inv=""{0}"" xmlns:com=""{1}"">
                [REQUESTHEADER]
                {2}
                {3}
                {4}
                <inv:ResCnt>{5}</inv:ResCnt>
             </inv:QueryAvailableNumberReqMsg>", XML_INVENTORY_SERVICE, XML_COMMON, typeCode, matchingPattern, levelString, count);
        }

        /// <summary>
        /// The PUK is sent as an inv-prefixed AdditionalProperty only when it is non-empty. A null
        /// or empty PUK gives a request carrying the ICCID alone.
        /// </summary>
        public static string SIMStatusMessage(string iccid, string puk)
        {
            var message = $@"<inv:QuerySIMStatusReqMsg xmlns:inv=""{XML_INVENTORY_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                <inv:ICCID>{iccid}</inv:ICCID>
                {(!string.IsNullOrEmpty(puk) ?
                            GetAdditionalPropertyTags("inv", new List<SimpleProperty>
                            {
                                        new SimpleProperty
                                        {
                                            Code = "PUK",
                                            Value =  puk
                                        }
                            }) : "")}
            </inv:QuerySIMStatusReqMsg>";

            return message;
        }

        /// <summary>
        /// Writes the operation type as its short numeric value and wraps the single MSISDN in a
        /// one-element ResCodeList. ResType is the fixed value 10.
        /// </summary>
        public static string OperateMSISDNMessage(MsisdnOperationType operationType, string msisdn)
        {
            return string.Format(@"<inv:OperateMsisdnReqMsg xmlns:inv=""{0}"" xmlns:com=""{1}"">
                [REQUESTHEADER]
                <inv:ResType>10</inv:ResType>
                <inv:OperType>{2}</inv:OperType>
                <inv:ResCodeList>
                    <inv:ResCode>{3}</inv:ResCode>
                </inv:ResCodeList>
          </inv:OperateMsisdnReqMsg>", XML_INVENTORY_SERVICE, XML_COMMON, (short)operationType, msisdn);
        }
        /// <summary>
        /// Looks a customer up by service number. ReturnConsentFlag and
        /// IsSubscriberOrAccountIncluded are fixed at 0 and 2, the same values the certificate
        /// overload sends.
        /// </summary>
        public static string CustomerInformationMessage(string serviceNumber)
        {
            return $@"<cus:QueryCustInfoReqMsg xmlns:cus=""{XML_CUSTOMER_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                <cus:ServiceNumber>{serviceNumber}</cus:ServiceNumber>
                <cus:ReturnConsentFlag>0</cus:ReturnConsentFlag>
                 <cus:IsSubscriberOrAccountIncluded>2</cus:IsSubscriberOrAccountIncluded>
             </cus:QueryCustInfoReqMsg>";
        }

        /// <summary>
        /// Looks a customer up by identity document. The IdNum sent is the result of
        /// EncryptionHelper.ComputeAesGcmHash over the id and the key, not the id as passed in.
        /// </summary>
        public static string CustomerInformationMessage(string nationalityId, Nationality nationality, string encryptionKey)
        {
            // IdType comes from the nationality record: SematiNationalityId equal to 113 gives
            // IdType.Id, and any other value gives IdType.Iqama. Both are written as byte values.
            return string.Format(@"<cus:QueryCustInfoReqMsg xmlns:cus=""{0}"" xmlns:com=""{1}"">
                [REQUESTHEADER]
                <cus:Certificate>
                    <com:IdType>{2}</com:IdType>
                    <com:IdNum>{3}</com:IdNum>
                </cus:Certificate>
                <cus:ReturnConsentFlag>0</cus:ReturnConsentFlag>
                 <cus:IsSubscriberOrAccountIncluded>2</cus:IsSubscriberOrAccountIncluded>
             </cus:QueryCustInfoReqMsg>", XML_CUSTOMER_SERVICE, XML_COMMON, nationality.SematiNationalityId == 113 ? (byte)IdType.Id : (byte)IdType.Iqama, EncryptionHelper.ComputeAesGcmHash(nationalityId, encryptionKey));
        }

        /// <summary>
        /// Sends only the esim_email property for the given customer id. Its value is read from
        /// customerInfo.additionalProperty, so that member must be non-null. The namespace URIs are
        /// written out literally, with the same values as the customer and common constants.
        /// </summary>
        public static string ChangeCustomerProfile(CustomerInfo customerInfo)
        {
            return $@"<cus:ChangeCustProfileReqMsg xmlns:cus=""http://www.huawei.com/bss/soaif/interface/CustomerService/"" xmlns:com=""http://www.huawei.com/bss/soaif/interface/common/"">
                    [REQUESTHEADER]
                    <cus:Customer>
				        <cus:CustId>{customerInfo.CustomerId}</cus:CustId>				
				        <cus:AdditionalProperty>
					         <com:Code>esim_email</com:Code>
					         <com:Value>{customerInfo.additionalProperty.Value}</com:Value>
				        </cus:AdditionalProperty>
			        </cus:Customer>
                 </cus:ChangeCustProfileReqMsg>";
        }

        /// <summary>
        /// Asks for the entity ids behind a service number. The number is written directly, with no
        /// AccessInfo wrapper.
        /// </summary>
        public static string QueryEntityIdsMessage(string serviceNumber)
        {
            return $@"<sub:QueryEntityIdsReqMsg xmlns:sub=""{XML_SUBSCRIBER_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                <sub:ServiceNum>{serviceNumber}</sub:ServiceNum>
             </sub:QueryEntityIdsReqMsg>";
        }

        /// <summary>
        /// Language and WrittenLanguage are written only when non-empty, so an empty value leaves
        /// the element out rather than sending it blank. IMEI is always written, even as an empty
        /// element.
        /// </summary>
        public static string QueryChangeSubscriberInformationMessage(ChangeSubscriberInformation request)
        {
            var messageFormat = $@"<sub:ChangeSubInfoReqMsg xmlns:sub=""{XML_SUBSCRIBER_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                [ACCESSINFO]
                <sub:Subscriber>
                    {(string.IsNullOrEmpty(request.Language) ? "" : $"<sub:Language>{request.Language}</sub:Language>")}
                    {(string.IsNullOrEmpty(request.WrittenLanguage) ? "" : $"<sub:WrittenLanguage>{request.WrittenLanguage}</sub:WrittenLanguage>")}
                    <sub:IMEI>{request.IMEI}</sub:IMEI>
                    {GetAdditionalPropertyTags("sub", request.AdditionalProperties)}
                </sub:Subscriber>
             </sub:ChangeSubInfoReqMsg>";

            // The AccessInfo block is keyed by PhoneNumber as a service number, with the sub
            // prefix that matches the template's root.
            return ConstructMessageWithAccessInfo(messageFormat, "sub", request.PhoneNumber, ObjectIdType.ServiceNbr);
        }

        /// <summary>
        /// Builds one AccessInfo element per entry, each with its own ObjectIdType, so one request
        /// can mix id kinds. An empty list gives no AccessInfo at all, and a null list makes
        /// Enumerable.Select throw ArgumentNullException.
        /// </summary>
        public static string QuerySubscriberMateDatesMessage(List<ObjectAccessInfo> subscribers)
        {
            var message = $@"<sub:QuerySubMateDatesReqMsg xmlns:sub=""{XML_SUBSCRIBER_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                {string.Join("\n", subscribers.Select(s => $@"<sub:AccessInfo>
<com:ObjectIdType>{(byte)s.ObjectIdType}</com:ObjectIdType>
<com:ObjectId>{s.ObjectId}</com:ObjectId></sub:AccessInfo>"))}
             </sub:QuerySubMateDatesReqMsg>";

            return message;
        }

        /// <summary>
        /// IncludeOfferFlag is written as 1 for true and 0 for false.
        /// </summary>
        public static string QuerySubscriberAllInformationMessage(QuerySubscriberAllInformationRequest request)
        {
            var message = $@"<sub:QuerySubAllInfoReqMsg xmlns:sub=""{XML_SUBSCRIBER_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                [ACCESSINFO]
                <sub:IncludeOfferFlag>{(request.IncludeOfferFlag ? 1 : 0)}</sub:IncludeOfferFlag>
             </sub:QuerySubAllInfoReqMsg>";

            return ConstructMessageWithAccessInfo(message, "sub", request.PhoneNumber, objectIdType: ObjectIdType.ServiceNbr);
        }

        /// <summary>
        /// Addresses the port-in order by service number directly, with no AccessInfo block.
        /// </summary>
        public static string QueryMNPOrderMessage(string phoneNumber)
        {
            var message = $@"<sub:QueryMNPOrderReqMsg xmlns:sub=""{XML_SUBSCRIBER_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                <sub:ServiceNumber>{phoneNumber}</sub:ServiceNumber>
            </sub:QueryMNPOrderReqMsg>";

            return message;
        }

        /// <summary>
        /// The body is the AccessInfo block alone. When phoneNumber is null or empty that block is
        /// dropped, leaving only the header marker.
        /// </summary>
        public static string QuerySubInfoMessage(string phoneNumber)
        {
            var formattedMessage = $@"<sub:QuerySubInfoReqMsg xmlns:sub=""{XML_SUBSCRIBER_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                [ACCESSINFO]
            </sub:QuerySubInfoReqMsg>";
            return ConstructMessageWithAccessInfo(formattedMessage, "sub", phoneNumber, ObjectIdType.ServiceNbr);
        }

        /// <summary>
        /// Replaces the old ICCID with the new one on the MSISDN's subscription. TCCFlag is always
        /// 1, and EsimFlag is copied as the request holds it.
        /// </summary>
        public static string ChangeSubSIMReq(ChangeSubSIMRequest request)
        {
            return ConstructMessageWithAccessInfo(
                $@"<sub:ChangeSubSIMReqMsg xmlns:sub=""{XML_SUBSCRIBER_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                                [REQUESTHEADER]
                                [ACCESSINFO]
                                <sub:OldICCID>{request.OldICCID}</sub:OldICCID>
                                <sub:NewICCID>{request.NewICCID}</sub:NewICCID>
                                <sub:TCCFlag>1</sub:TCCFlag>
                                <sub:EsimFlag>{request.EsimFlag}</sub:EsimFlag>
                            </sub:ChangeSubSIMReqMsg>", "sub", request.MSISDN, ObjectIdType.ServiceNbr);
        }


        /// <summary>
        /// Every argument is optional, and each adds its own element only when given. For example,
        /// isMnp true with a phone number yields any set offering tags but no ServiceNum.
        /// </summary>
        public static string CalOneOffFeeMessage(string phoneNumber = null, string primaryPlanId = null, bool isMnp = false, string secondaryOfferingId = null)
        {
            var suppOffering = !string.IsNullOrEmpty(secondaryOfferingId) ? $@"
                                    <util:SuppOfferingId>
                                        <com:OfferingId>{secondaryOfferingId}</com:OfferingId>
                                    </util:SuppOfferingId>" : "";

            var primaryOffering = !string.IsNullOrEmpty(primaryPlanId) ? $@"
                                    <util:PrimaryOfferingId>
                                        <com:OfferingId>{primaryPlanId}</com:OfferingId>
                                    </util:PrimaryOfferingId>" : "";

            // The service number is left out for number-portability requests and whenever
            // phoneNumber is null or empty.
            var serviveNumberTag = !isMnp && !string.IsNullOrEmpty(phoneNumber) ? $@"<util:ServiceNum>{phoneNumber}</util:ServiceNum>" : "";

            // BusinessCode is always sent as an empty element, and ICCIDItemCode is always SIM;
            // the optional parts fall between them in a fixed order.
            return $@"<util:CalOneOffFeeReqMsg xmlns:util=""{XML_UTILITY_SERIVCE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                <util:BusinessCode></util:BusinessCode> 
                {primaryOffering}
                {suppOffering}
                {serviveNumberTag}
                <util:ICCIDItemCode>SIM</util:ICCIDItemCode>
            </util:CalOneOffFeeReqMsg>";
        }

        /// <summary>
        /// The offering-service queries here send nothing but the AccessInfo block, keyed by
        /// objectId as a service number.
        /// </summary>
        public static string PurchasedPrimaryOfferingMessage(string objectId)
        {
            return ConstructMessageWithAccessInfo(
                $@"<off:QueryPurchasedPrimaryOfferingReqMsg xmlns:off=""{XML_OFFERING_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                    [REQUESTHEADER]
                    [ACCESSINFO]
                </off:QueryPurchasedPrimaryOfferingReqMsg>", "off", objectId, ObjectIdType.ServiceNbr);
        }

        /// <summary>
        /// The old primary offering is identified by id and purchase sequence, the new one by id
        /// and effective mode, which defaults to "0".
        /// </summary>
        public static string ChangePrimaryOfferingMessage(string objectId, string oldOfferId, long price, long purchaseSeq, string newOfferId, string mode = "0", bool sendInitialBalance = false)
        {
            // The BusinessFee charge is added only when sendInitialBalance is true; otherwise
            // price is not used. The amount is written as given, with no scaling.
            var initialBalanceBlock = sendInitialBalance ? $@"<off:BusinessFee>
                        <com:ChargeInfo>
                            <com:ChargeType>C_ONEOFF_OFFER</com:ChargeType>
                            <com:PayType>2</com:PayType>
                            <com:Currency>1125</com:Currency>
                            <com:Amount>{price}</com:Amount>
                        </com:ChargeInfo>
                    </off:BusinessFee>" : string.Empty;


            return ConstructMessageWithAccessInfo(
                $@"<off:ChangePrimaryOfferingReqMsg xmlns:off=""{XML_OFFERING_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                    [REQUESTHEADER]
                    [ACCESSINFO]
                    <off:OldPrimaryOffering>
                        <com:OfferingId>{oldOfferId}</com:OfferingId>
                        <com:PurchaseSeq>{purchaseSeq}</com:PurchaseSeq>
                    </off:OldPrimaryOffering>
                    <off:NewPrimaryOffering>
                        <com:OfferingId>
                            <com:OfferingId>{newOfferId}</com:OfferingId>
                        </com:OfferingId>
                        <off:EffectiveMode>
                            <com:Mode>{mode}</com:Mode>
                        </off:EffectiveMode>
                    </off:NewPrimaryOffering>
                   {initialBalanceBlock}
                </off:ChangePrimaryOfferingReqMsg>", "off", objectId, ObjectIdType.ServiceNbr);
        }

        /// <summary>
        /// The marker is placed only when objectId is non-empty. Without an objectId the body is
        /// just the header marker, and ConstructMessageWithAccessInfo leaves the text unchanged.
        /// </summary>
        public static string AvailablePrimaryOfferingsMessage(string objectId)
        {
            return ConstructMessageWithAccessInfo(
                $@"<off:QueryAvailablePrimaryOfferingReqMsg xmlns:off=""{XML_OFFERING_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                    [REQUESTHEADER]
                    {(!string.IsNullOrEmpty(objectId) ? "[ACCESSINFO]" : "")}
                </off:QueryAvailablePrimaryOfferingReqMsg>", "off", objectId, ObjectIdType.ServiceNbr);
        }

        public static string PurchasedSupplementaryOfferingMessage(string objectId)
        {
            return ConstructMessageWithAccessInfo(
                $@"<off:QueryPurchasedSupplementaryOfferingReqMsg xmlns:off=""{XML_OFFERING_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                    [REQUESTHEADER]
                    [ACCESSINFO]
                </off:QueryPurchasedSupplementaryOfferingReqMsg>", "off", objectId, ObjectIdType.ServiceNbr);
        }

        /// <summary>
        /// Adds newOfferId, and optionally a discount offering, to the subscriber. Both AddOffering
        /// blocks share the same effective and active modes, which default to "0" and "A".
        /// </summary>
        public static string ChangeSupplementaryOfferingMessage(string objectId, string newOfferId, long price, string effectiveMode = "0", string activeMode = "A", bool sendInitialBalance = false, string discountOfferingId = null)
        {
            // Same BusinessFee block as in the primary-offering change, gated the same way by
            // sendInitialBalance.
            var initialBalanceBlock = sendInitialBalance ? $@"<off:BusinessFee>
                        <com:ChargeInfo>
                            <com:ChargeType>C_ONEOFF_OFFER</com:ChargeType>
                            <com:PayType>2</com:PayType>
                            <com:Currency>1125</com:Currency>
                            <com:Amount>{price}</com:Amount>
                        </com:ChargeInfo>
                    </off:BusinessFee>" : string.Empty;

            // The discount offering is added as a second AddOffering only when discountOfferingId
            // is non-empty.
            var secondSupp = !string.IsNullOrEmpty(discountOfferingId) ?
                    $@"<off:AddOffering>
                        <com:OfferingId>
                            <com:OfferingId>{discountOfferingId}</com:OfferingId>
                        </com:OfferingId>
                        <off:EffectiveMode>
                            <com:Mode>{effectiveMode}</com:Mode>
                        </off:EffectiveMode>
                        <off:ActiveMode>
                            <com:Mode>{activeMode}</com:Mode>
                        </off:ActiveMode>
                    </off:AddOffering>" : string.Empty;

            return ConstructMessageWithAccessInfo(
                $@"<off:ChangeSupplementaryOfferingReqMsg xmlns:off=""{XML_OFFERING_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                    [REQUESTHEADER]
                    [ACCESSINFO]
                     <off:AddOffering>
                        <com:OfferingId>
                            <com:OfferingId>{newOfferId}</com:OfferingId>
                        </com:OfferingId>
                        <off:EffectiveMode>
                            <com:Mode>{effectiveMode}</com:Mode>
                        </off:EffectiveMode>
                        <off:ActiveMode>
                            <com:Mode>{activeMode}</com:Mode>
                        </off:ActiveMode>
                    </off:AddOffering>
                    {secondSupp}
                    {initialBalanceBlock}
                </off:ChangeSupplementaryOfferingReqMsg>", "off", objectId, ObjectIdType.ServiceNbr);
        }

        public static string AvailableSupplementaryOfferingsMessage(string objectId)
        {
            return ConstructMessageWithAccessInfo(
                $@"<off:QueryAvailableSupplementaryOfferingReqMsg xmlns:off=""{XML_OFFERING_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                    [REQUESTHEADER]
                    [ACCESSINFO]
                </off:QueryAvailableSupplementaryOfferingReqMsg>", "off", objectId, ObjectIdType.ServiceNbr);
        }

        /// <summary>
        /// The primary offering id is taken as object and interpolated through its string form, so
        /// a null id gives an empty OfferingId element. No AccessInfo is used, so the query names
        /// an offering, not a subscriber.
        /// </summary>
        public static string SupplementaryOfferingsMessage(object primaryOfferingId)
        {
            var message = $@"<off:QueryAvailableSupplementaryOfferingReqMsg xmlns:off=""{XML_OFFERING_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                    [REQUESTHEADER]
                    <off:OfferingId>
                        <com:OfferingId>{primaryOfferingId}</com:OfferingId>
                    </off:OfferingId>
                </off:QueryAvailableSupplementaryOfferingReqMsg>";

            return message;
        }
        /// <summary>
        /// Removes one supplementary offering; mode, default "0", fills ExpireMode.
        /// DeleteSupplementaryOfferingMessage builds the same body with the mode fixed at 0.
        /// </summary>
        public static string CancelSupplementaryOfferingMessage(string objectId, string offeringId, string mode = "0")
        {
            return ConstructMessageWithAccessInfo(
                $@"<off:ChangeSupplementaryOfferingReqMsg xmlns:off=""{XML_OFFERING_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                    [REQUESTHEADER]
                    [ACCESSINFO]
                    <off:DeleteOffering>
                        <off:OfferingId>
                           <com:OfferingId>{offeringId}</com:OfferingId>
                        </off:OfferingId>
                        <off:ExpireMode>
                           <off:Mode>{mode}</off:Mode>
                        </off:ExpireMode>
                     </off:DeleteOffering>
                  </off:ChangeSupplementaryOfferingReqMsg>", "off", objectId, ObjectIdType.ServiceNbr);
        }

        /// <summary>
        /// The amount is written as the model holds it, with no scaling, and the currency is fixed
        /// at 1125. The named namespaceContraction argument sits in its own position, so the phone
        /// number after it binds to objectId.
        /// </summary>
        public static string RechargeByCashMessage(RechargeModel rechargeModel)
        {

            return ConstructMessageWithAccessInfo(
                $@"<rec:RechargeByCashReqMsg xmlns:rec=""{XML_RECHARGE_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                    [REQUESTHEADER]
                    [ACCESSINFO]
                    <rec:Amount>{rechargeModel.Amount}</rec:Amount>
                    <rec:Currency>1125</rec:Currency>
                </rec:RechargeByCashReqMsg>", namespaceContraction: "rec", rechargeModel.PhoneNumber);
        }

        /// <summary>
        /// encryptedPIN is placed as given, with no further encoding. The namespace URIs are
        /// written literally, with the same values as the recharge and common constants.
        /// </summary>
        public static string RechargeByVoucherMessage(RechargeVoucherModel rechargeModel, string encryptedPIN)
        {
            return ConstructMessageWithAccessInfo(
                $@"<rec:RechargeByVoucherReqMsg xmlns:rec=""http://www.huawei.com/bss/soaif/interface/RechargeService/"" xmlns:com=""http://www.huawei.com/bss/soaif/interface/common/"">
                    [REQUESTHEADER]
                    [ACCESSINFO]
                    <rec:RechargePIN>{encryptedPIN}</rec:RechargePIN>
                </rec:RechargeByVoucherReqMsg>", namespaceContraction: "rec", rechargeModel.PhoneNumber);
        }

        /// <summary>
        /// Both ends of the window go through the conversion helper's date method, and the paging
        /// values are copied from the model. TimePeriod and PagingInfo must both be non-null.
        /// </summary>
        public static string QueryRechargeLog(RechargeLogModel rechargeLog)
        {
            return ConstructMessageWithAccessInfo(
                string.Format(@"<rec:QueryRechargeLogReqMsg xmlns:rec=""{0}"" xmlns:com=""{1}"">
            [REQUESTHEADER]
                    [ACCESSINFO]
                    <rec:TimePeriod>
                        <com:StartTime>{2}</com:StartTime>
                        <com:EndTime>{3}</com:EndTime>
                    </rec:TimePeriod>
                    <rec:PagingInfo>
                        <com:TotalRowNum>{4}</com:TotalRowNum>
                        <com:BeginRowNum>{5}</com:BeginRowNum>
                        <com:FetchRowNum>{6}</com:FetchRowNum>
                    </rec:PagingInfo>
                </rec:QueryRechargeLogReqMsg>", XML_RECHARGE_SERVICE, XML_COMMON, ConversionHelper.DateTimeToHuaweiDate(rechargeLog.TimePeriod.StartTime),
                ConversionHelper.DateTimeToHuaweiDate(rechargeLog.TimePeriod.EndTime), rechargeLog.PagingInfo.TotalRowNumber,
                rechargeLog.PagingInfo.BeginRowNumber, rechargeLog.PagingInfo.FetchRowNumber), namespaceContraction: "rec", rechargeLog.PhoneNumber);
        }

        /// <summary>
        /// Only the profile type is sent; no subscriber is addressed and no AccessInfo is used.
        /// </summary>
        public static string PickUpEsim(PickESIMBody pickESIMBody)
        {
            return string.Format(@"<inv:PickESimRequest xmlns:inv=""{0}"" xmlns:com=""{1}"">
                    [REQUESTHEADER]
                    <inv:PickESIMBody>
                        <inv:profileType>{2}</inv:profileType>
                    </inv:PickESIMBody>
                </inv:PickESimRequest>", XML_INVENTORY_SERVICE, XML_COMMON, pickESIMBody.ProfileType);
        }

        /// <summary>
        /// Balance and free-unit query keyed by phone number; the body is the AccessInfo block
        /// alone.
        /// </summary>
        public static string QueryAccountBalanceAndFreeUnit(string phoneNumber)
        {
            return ConstructMessageWithAccessInfo(
                $@"<acc:QueryBalanceAndFreeUnitReqMsg xmlns:acc=""{XML_ACCOUNT_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                [ACCESSINFO]
             </acc:QueryBalanceAndFreeUnitReqMsg>", "acc", phoneNumber, objectIdType: ObjectIdType.ServiceNbr);
        }

        /// <summary>
        /// Account query keyed by service number; an empty number leaves only the header marker.
        /// </summary>
        public static string QueryAccountInfo(string serviceNumber)
        {
            return ConstructMessageWithAccessInfo(
                $@"<acc:QueryAcctInfoReqMsg xmlns:acc=""{XML_ACCOUNT_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                [ACCESSINFO]
             </acc:QueryAcctInfoReqMsg>", "acc", serviceNumber, objectIdType: ObjectIdType.ServiceNbr);
        }

        /// <summary>
        /// The reason code depends on the balance type: Balance sends DNTTAX, InitialBalance sends
        /// Recharge, and every other type sends none. The balance-specific body comes from
        /// GetAdjustmentBalanceTypeMessage, and OpType is OperateType.Add in every case.
        /// </summary>
        public static string AdjustmentMessage(AdjustmentRequest request)
        {
            if (request.AdjustmentBalanceType == AdjustmentBalanceType.Balance)
            {
                return string.Format(@"<ars:AdjustmentRequestMsg>
                    [REQUESTHEADER]
                    <AdjustmentRequest>
                        <ars:AdjustmentObj>
                           <ars:SubAccessCode>
                              <arc:PrimaryIdentity>{0}</arc:PrimaryIdentity>
                           </ars:SubAccessCode>
                        </ars:AdjustmentObj>
                        <ars:OpType>{1}</ars:OpType>
                        {2}
                        <ars:AdjustmentReasonCode>DNTTAX</ars:AdjustmentReasonCode>
                    </AdjustmentRequest>
                </ars:AdjustmentRequestMsg>", request.PhoneNumber, (int)OperateType.Add, GetAdjustmentBalanceTypeMessage(request));
            }
            // InitialBalance takes this branch; the adjustment body it gets applies a Decrease to
            // the C_subscription balance type.
            if (request.AdjustmentBalanceType == AdjustmentBalanceType.InitialBalance)
            {
                return string.Format(@"<ars:AdjustmentRequestMsg>
                    [REQUESTHEADER]
                    <AdjustmentRequest>
                        <ars:AdjustmentObj>
                           <ars:SubAccessCode>
                              <arc:PrimaryIdentity>{0}</arc:PrimaryIdentity>
                           </ars:SubAccessCode>
                        </ars:AdjustmentObj>
                        <ars:OpType>{1}</ars:OpType>
                        {2}
                        <ars:AdjustmentReasonCode>Recharge</ars:AdjustmentReasonCode>
                    </AdjustmentRequest>
                </ars:AdjustmentRequestMsg>", request.PhoneNumber, (int)OperateType.Add, GetAdjustmentBalanceTypeMessage(request));

            }

            // Reached by FreeUnit, BonusBalance and any other type; these carry no
            // AdjustmentReasonCode.
            return string.Format(@"<ars:AdjustmentRequestMsg>
                    [REQUESTHEADER]
                    <AdjustmentRequest>
                        <ars:AdjustmentObj>
                           <ars:SubAccessCode>
                              <arc:PrimaryIdentity>{0}</arc:PrimaryIdentity>
                           </ars:SubAccessCode>
                        </ars:AdjustmentObj>
                        <ars:OpType>{1}</ars:OpType>
                        {2}
                    </AdjustmentRequest>
                </ars:AdjustmentRequestMsg>", request.PhoneNumber, (int)OperateType.Add, GetAdjustmentBalanceTypeMessage(request));
        }

        /// <summary>
        /// Builds a cash payment against an account key. OpType is Add, and PaymentMethod 1001 and
        /// currency 1125 are fixed. Because price is a long, it is written as a whole number.
        /// </summary>
        public static string PaymentMessage(long price, string accountKey, PaymentPayType paymentType)
        {
            return string.Format(@"<ars:PaymentRequestMsg>
                    [REQUESTHEADER]
                    <PaymentRequest>
                        <ars:OpType>{0}</ars:OpType>
                        <ars:PaymentObj>
                           <ars:AcctAccessCode>
                               <arc:AccountKey>{1}</arc:AccountKey> 
                               <ars:PayType>{2}</ars:PayType> 
                           </ars:AcctAccessCode>
                        </ars:PaymentObj>
                        <ars:PaymentInfo> 
                            <ars:CashPayment> 
                            <ars:PaymentMethod>1001</ars:PaymentMethod> 
                            <ars:Amount>{3}</ars:Amount> 
                            </ars:CashPayment> 
                        </ars:PaymentInfo> 
                        <ars:CurrencyID>1125</ars:CurrencyID> 
                    </PaymentRequest>
                </ars:PaymentRequestMsg>", (int)OperateType.Add, accountKey, (int)paymentType, price);
        }

        /// <summary>
        /// Moves an amount between two accounts identified by MSISDN. amount is a decimal formatted
        /// by string.Format with the current culture, and the reason code is fixed at TFFREQ1.
        /// </summary>
        public static string TransferBalanceMessage(string transferorMsisdn, string transfereeMsidn, decimal amount, TransferType transferType = TransferType.SingleWallet)
        {
            return string.Format(@"<ars:TransferBalanceRequestMsg>
                    [REQUESTHEADER]
                    <TransferBalanceRequest>
                        <ars:TransferType>{0}</ars:TransferType>
                        <ars:TransferorAcct>
                            <arc:PrimaryIdentity>{1}</arc:PrimaryIdentity>
                        </ars:TransferorAcct>
                        <ars:TransfereeAcct>
                            <arc:PrimaryIdentity>{2}</arc:PrimaryIdentity>
                        </ars:TransfereeAcct>
                        <ars:TransferAmount>{3}</ars:TransferAmount>
                        <ars:CurrencyID>1125</ars:CurrencyID>
                        <ars:TransferReasonCode>TFFREQ1</ars:TransferReasonCode>
                        <ars:Remark>1</ars:Remark>
                    </TransferBalanceRequest>
                </ars:TransferBalanceRequestMsg>", (int)transferType, transferorMsisdn, transfereeMsidn, amount);
        }

        /// <summary>
        /// Free-unit counterpart of TransferBalanceMessage. Both parties are wrapped in
        /// SubAccessCode, the free unit type and amount go into FreeUnitTransferorInfo, and the
        /// reason code is TFUEQ1.
        /// </summary>
        public static string TransferBenefitMessage(string transferorMsisdn, string TransfereeMsisdn, string freeUnitType, long amount, TransferType transferType = TransferType.SingleWallet)
        {
            return string.Format(@"<ars:TransferBalanceRequestMsg>
                    [REQUESTHEADER]
                    <TransferBalanceRequest>
                        <ars:TransferType>{0}</ars:TransferType>
                        <ars:TransferorObj>
                            <ars:SubAccessCode>
                                <arc:PrimaryIdentity>{1}</arc:PrimaryIdentity>
                            </ars:SubAccessCode>
                        </ars:TransferorObj> 
                        <ars:TransfereeObj>
                            <ars:SubAccessCode>
                                <arc:PrimaryIdentity>{2}</arc:PrimaryIdentity>
                            </ars:SubAccessCode>
                        </ars:TransfereeObj>
                        <ars:FreeUnitTransferorInfo>
                            <ars:FreeUnitType>{3}</ars:FreeUnitType>                    
                            <ars:TransferAmt>{4}</ars:TransferAmt>
                        </ars:FreeUnitTransferorInfo>
                        <ars:CurrencyID>1125</ars:CurrencyID>
                        <ars:TransferReasonCode>TFUEQ1</ars:TransferReasonCode>
                        <ars:Remark>1</ars:Remark>
                    </TransferBalanceRequest>
                </ars:TransferBalanceRequestMsg>", (int)transferType, transferorMsisdn, TransfereeMsisdn, freeUnitType, amount);
        }

        /// <summary>
        /// Creates a trouble ticket for msisdn, which fills both handleNumber and telephoneNumber.
        /// Only the title and description are XML-escaped, and contactChannel is fixed at 03.
        /// </summary>
        public static string CreateTTMessage(CreateTroubleTicketRequest request, Client client, string msisdn, ServiceLanguage language)
        {
            // CommunicationEmail is used when it has any non-whitespace text; otherwise Email is
            // used, even if it is empty.
            var email = !string.IsNullOrWhiteSpace(client.CommunicationEmail) ? client.CommunicationEmail : client.Email;
            // Names follow the service language: English picks FirstName and LastName, and every
            // other language picks the AR fields.
            return string.Format(@"<ser:createNewTT>
                    <arg0>
                        [REQUESTHEADER]
                        <CreateTroubleTicketRequest> 
                            <TTInfo>
                                <operationType>{0}</operationType>
                                <handleNumber>{1}</handleNumber>
                                <telephoneNumber>{2}</telephoneNumber>
                                <troubleTitle>{3}</troubleTitle>
                                <ttDescription>{4}</ttDescription>
                                <contactChannel>03</contactChannel>
                                <ServiceRequestInfo>                     
                                    <firstName>{5}</firstName>
                                    <lastName>{6}</lastName>
                                    <email>{7}</email>
                                </ServiceRequestInfo>
                            </TTInfo> 
                        </CreateTroubleTicketRequest> 
                    </arg0> 
                </ser:createNewTT>", (int)TroubleTicketOperationType.Add, msisdn, msisdn, SecurityElement.Escape(request.Title), SecurityElement.Escape(request.Description),
                language == ServiceLanguage.English ? client.FirstName : client.FirstNameAR,
                  language == ServiceLanguage.English ? client.LastName : client.LastNameAR, email);
        }

        /// <summary>
        /// Lists tickets for msisdn in a date range. Both dates go through
        /// DateTimeToTroubleTicketDate, a different formatter from the one the billing queries use,
        /// and queryScope is fixed at 20.
        /// </summary>
        public static string QueryTroubleTicketListMessage(QueryTroubleTicketListRequest request, string msisdn)
        {
            return string.Format(@"<ser:queryTTList>
                    <arg0>
                        [REQUESTHEADER]
                        <QueryTTListRequest>
                            <beginAcceptTime>{0}</beginAcceptTime>
                            <endAcceptTime>{1}</endAcceptTime>
                            <subsNumber>{2}</subsNumber>
                            <queryScope>20</queryScope>
                            <pageLength>{3}</pageLength>
                            <beginPage>{4}</beginPage>
                        </QueryTTListRequest> 
                    </arg0> 
                </ser:queryTTList>", ConversionHelper.DateTimeToTroubleTicketDate(request.BeginAcceptDate), ConversionHelper.DateTimeToTroubleTicketDate(request.EndAcceptDate), msisdn, request.PageSize, request.BeginPage);
        }

        /// <summary>
        /// Fetches one ticket by serial number, which is placed as given.
        /// </summary>
        public static string QueryTTDetailMessage(string serialNumber)
        {
            return $@"<ser:queryTTDetail>
                    <arg0>
                        [REQUESTHEADER]
                        <QueryTTDetailRequest>
                            <serialNumber>{serialNumber}</serialNumber>
                        </QueryTTDetailRequest> 
                    </arg0> 
                </ser:queryTTDetail>";
        }

        /// <summary>
        /// Shared by most builders: replaces every [ACCESSINFO] marker in message with an
        /// AccessInfo block for objectId. When objectId is null or empty, the marker is replaced by
        /// an empty string and additionalFields are dropped with it.
        /// </summary>
        private static string ConstructMessageWithAccessInfo(string message, string namespaceContraction, string objectId, ObjectIdType objectIdType = ObjectIdType.ServiceNbr, string additionalFields = null)
        {
            var accessInfo = string.Empty;

            if (!string.IsNullOrEmpty(objectId))
            {
                accessInfo = ConstructAccessInfo(namespaceContraction, objectId, objectIdType, additionalFields);
            }

            // string.Replace swaps every occurrence, and a template without the marker comes back
            // unchanged.
            return message.Replace("[ACCESSINFO]", accessInfo);
        }
        /// <summary>
        /// The prefix fills both the opening tag ({0}) and the closing tag ({4}), so the block
        /// matches whatever root prefix the caller passes. ObjectIdType is written as its byte
        /// value rather than its name.
        /// </summary>
        private static string ConstructAccessInfo(string namespaceContraction, string objectId, ObjectIdType objectIdType = ObjectIdType.ServiceNbr, string additionalFields = null)
        {
            return string.Format(@"<{0}:AccessInfo>
                <com:ObjectIdType>{1}</com:ObjectIdType>
                <com:ObjectId>{2}</com:ObjectId>
                {3}
            </{4}:AccessInfo>", namespaceContraction, (byte)objectIdType, objectId, string.IsNullOrEmpty(additionalFields)
                    ? "" : additionalFields, namespaceContraction);
        }

        /// <summary>
        /// Renders each property as a prefix:AdditionalProperty element holding com:Code and
        /// com:Value, joined by newlines. Null and empty sequences both yield an empty string.
        /// </summary>
        private static string GetAdditionalPropertyTags(string prefix, IEnumerable<SimpleProperty> additionalProperties)
        {
            if (additionalProperties == null)  return "";

            if (!additionalProperties.Any()) return "";

            // Code and Value are concatenated as given. For example, prefix sub with Code A and
            // Value 1 gives a sub:AdditionalProperty element whose Code is A and whose Value is 1,
            // each on its own line.
            return string.Join("\n", additionalProperties.Select(p =>
                                "<" + prefix + ":AdditionalProperty>\n<com:Code>" + p.Code + "</com:Code>\n<com:Value>"+ p.Value + "</com:Value>\n</" + prefix + ":AdditionalProperty>"));
        }
        /// <summary>
        /// Returns the balance-specific part of an adjustment: a FreeUnitAdjustmentInfo for
        /// FreeUnit and BonusBalance, and an AdjustmentInfo for everything else. Every branch
        /// writes the amount cast to long.
        /// </summary>
        private static string GetAdjustmentBalanceTypeMessage(AdjustmentRequest request)
        {
            var adjustmentInfoTag = "";
            // A bonus balance is paid with the gigacoins: it comes off their free unit.
            if (request.AdjustmentBalanceType == AdjustmentBalanceType.FreeUnit || request.AdjustmentBalanceType == AdjustmentBalanceType.BonusBalance)
            {
                // IsBlueGigagoins selects free unit type C_10000176; otherwise C_60001 is used.
                var freeUnitId = (request.IsBlueGigagoins) ? "C_10000176" : "C_60001";
                // BonusBalance writes a Decrease and FreeUnit an Increase, both on the free unit
                // type chosen above.
                adjustmentInfoTag = string.Format(@"<ars:FreeUnitAdjustmentInfo>
                           <ars:FreeUnitType>{0}</ars:FreeUnitType>
                           <ars:AdjustmentType>{1}</ars:AdjustmentType>
                           <ars:AdjustmentAmt>{2}</ars:AdjustmentAmt>
                        </ars:FreeUnitAdjustmentInfo>", freeUnitId, (int)(request.AdjustmentBalanceType == AdjustmentBalanceType.BonusBalance ? AdjustmentType.Decrease : AdjustmentType.Increase), (long)request.Amount);
            }
            else if (request.AdjustmentBalanceType == AdjustmentBalanceType.Balance)
            {
                // Balance branch: an Increase with no BalanceType element, in currency 1125.
                adjustmentInfoTag = string.Format(@"<ars:AdjustmentInfo> 
                           <arc:AdjustmentType>{0}</arc:AdjustmentType> 
                           <arc:AdjustmentAmt>{1}</arc:AdjustmentAmt> 
                           <!--1125 - SAR Currence ID-->
                           <arc:CurrencyID>1125</arc:CurrencyID> 
                        </ars:AdjustmentInfo>", (int)AdjustmentType.Increase, (long)request.Amount);
            }
            else if(request.AdjustmentBalanceType == AdjustmentBalanceType.InitialBalance)
            {
                // InitialBalance branch: a Decrease on balance type C_subscription, with
                // SelectInstanceMode 1.
                adjustmentInfoTag = string.Format(@"<ars:AdjustmentInfo> 
                           <arc:BalanceType>C_subscription</arc:BalanceType>
                           <arc:AdjustmentType>{0}</arc:AdjustmentType> 
                           <arc:AdjustmentAmt>{1}</arc:AdjustmentAmt> 
                           <arc:CurrencyID>1125</arc:CurrencyID> 
                           <!-- 1 Means create a new account book for CR adjustment -->
					       <arc:SelectInstanceMode>1</arc:SelectInstanceMode>
                        </ars:AdjustmentInfo>", (int)AdjustmentType.Decrease, (long)request.Amount);
            }
            else
            {
                // Any other balance type: an Increase on balance type C_MAIN_ACCOUNT.
                adjustmentInfoTag = string.Format(@"<ars:AdjustmentInfo> 
                           <arc:BalanceType>C_MAIN_ACCOUNT</arc:BalanceType>
                           <arc:AdjustmentType>{0}</arc:AdjustmentType> 
                           <arc:AdjustmentAmt>{1}</arc:AdjustmentAmt> 
                           <!--1125 - SAR Currence ID-->
                           <arc:CurrencyID>1125</arc:CurrencyID> 
                        </ars:AdjustmentInfo>", (int)AdjustmentType.Increase, (long)request.Amount);
            }
            return adjustmentInfoTag;

        }

        /// <summary>
        /// Assembles the sale order from the order, customer and order-item parts, plus charge and
        /// trading parts for postpaid accounts. account and secondAccount arrive as finished XML
        /// fragments from the public overloads. commitment, isMultiSim and isHybrid only switch
        /// optional elements on or off.
        /// </summary>
        private static string CreateSaleOrderMessage(CreateSaleOrderRequest request, string account, string secondAccount, CommitmentView commitment, bool isMultiSim = false,bool isHybrid=false)
        {
            // ExistingCustId is written only when present; ExternalOrderId and ServiceNumber are
            // always written.
            var orderTag = $@"<ord:Order>
                            <ord:ExternalOrderId>{request.Order.ExternalOrderId}</ord:ExternalOrderId>
                            {(!string.IsNullOrEmpty(request.Order.ExistingCustId) ? $"<ord:ExistingCustId>{request.Order.ExistingCustId}</ord:ExistingCustId>" : "")}
                            <ord:ServiceNumber>{request.Order.ServiceNumber}</ord:ServiceNumber>
                        </ord:Order>";

            var subInformation = request.OrderItem.Subscriber;
            // The esim_email property is built only when EsimFlag is exactly "Y", case-sensitive.
            // It is placed inside the Customer element, so without a Customer it is not sent.
            var esimEmailTag = subInformation.Information.EsimFlag=="Y"?$@"<ord:AdditionalProperty>
                        <com:Code>esim_email</com:Code>
                        <com:Value>{ request.Order.EsimEmail }</com:Value> 
                   </ord:AdditionalProperty>" : "";
            // With no Customer the element is left out. When present, Name and Certificate must be
            // non-null, and the Contact block appears only when the contact email is non-empty.
            var customerTag = request.Customer == null ? "" :
                $@"<ord:Customer>
                    <ord:CustLevel>{(byte)request.Customer.CustLevel}</ord:CustLevel>
                    <ord:Name>
                        <com:FirstName>{request.Customer.Name.FirstName}</com:FirstName>
                        <com:MiddleName>{request.Customer.Name.MiddleName}</com:MiddleName>
                        <com:LastName>{request.Customer.Name.LastName}</com:LastName>
                    </ord:Name>
                    <ord:Nationality>{request.Customer.Nationality}</ord:Nationality>
                    <ord:Certificate>
                        <com:IdType>{(short)request.Customer.Certificate.IdType}</com:IdType>
                        <com:IdNum>{request.Customer.Certificate.IdNum}</com:IdNum>
                    </ord:Certificate>
                    {(!string.IsNullOrEmpty(request.Customer?.Contact?.Email) ? string.Format($@"
                    <ord:Contact>
                        <com:ContactType>{(byte)request.Customer.Contact.ContactType}</com:ContactType>
                        <com:Name>
                            <com:FirstName>{request.Customer.Contact.Name.FirstName}</com:FirstName>
                            <com:MiddleName>{request.Customer.Contact.Name.MiddleName}</com:MiddleName>
                            <com:LastName>{request.Customer.Contact.Name.LastName}</com:LastName>
                        </com:Name>
                        <com:Email>{request.Customer.Contact.Email}</com:Email>
                    </ord:Contact>") : "")}
                    {esimEmailTag}
                </ord:Customer>";

            // OrderItem, its Subscriber, Account, NewAccount and PrimaryOffering must all be set,
            // because they are read here and at the postpaid check without null checks.
            var acctInfo = request.OrderItem.Subscriber.Account;
            var priOffInfo = request.OrderItem.Subscriber.PrimaryOffering;
            // When a supplementary offering is present, its OfferingInstance, EffectiveMode and
            // ActiveMode must be set; its dates are written as the model holds them.
            var suppOffInfo = request.OrderItem.Subscriber.SupplementaryOffering;
            // Port-in data is written only when present and the order is not multi-SIM; MNPFlag
            // becomes 1 or 0.
            var mnpInfo = request.OrderItem.Subscriber.MNPPortIn;
            // A non-null MGM adds a block with the fixed PromotionId 500607 and a single reward
            // item id.
            var mgm = request.OrderItem.Subscriber.MGM;
            // A non-null FNF group adds a further SupplementaryOffering with mode 0, active mode A
            // and fixed expiration and activation values.
            var FNFGroup = request.OrderItem.Subscriber.fnfGroup;
            // Hybrid orders are marked with SubType 2; all other orders leave the element out.
            var subType = isHybrid? $"<ord:SubType>2</ord:SubType>" : string.Empty ;
            // The first account fragment goes in with the request's IsDefaultAcct, and a second
            // fragment, when given, follows with IsDefaultAcct 0. TCCFlag is 1 only for true and 0
            // for false or null. The Contract, with a trimmed AgreementId and DurationUnit M, is
            // added only for a commitment on a non-multi-SIM order. A missing PurchaseSeq becomes
            // an empty self-closing element.
            var orderTemplate = request.OrderItem == null ? "" : $@"<ord:OrderItem>
                    <ord:Subscriber>
                        <ord:Subscriber>
                            <ord:ServiceNum>{subInformation.Information.ServiceNum}</ord:ServiceNum>
                            {subType}                            
                            <ord:ICCID>{subInformation.Information.ICCID}</ord:ICCID>
                            <ord:Language>{request.OrderItem.Subscriber.Information.Language}</ord:Language>
                            <ord:WrittenLanguage>{request.OrderItem.Subscriber.Information.WrittenLanguage}</ord:WrittenLanguage>
                            <ord:Password>{subInformation.Information.Password}</ord:Password>
                            <ord:TCCFlag>{(subInformation.Information.TCCFlag == true ? "1" : "0")}</ord:TCCFlag>
                            <ord:EsimFlag>{subInformation.Information.EsimFlag}</ord:EsimFlag>

                        {(mgm == null ? "" :
                        $@"<ord:MGM>
                             <com:PromotionId>500607</com:PromotionId>
                             <com:MgmServiceNumber>{ subInformation.MGM.MgmServiceNumber}</com:MgmServiceNumber>
                             <com:RewardItemIdList>
                                <com:RewardItemId>{subInformation.MGM.RewardItemId}</com:RewardItemId>
                             </com:RewardItemIdList>
                        </ord:MGM>")}
                        </ord:Subscriber>
                        <ord:Account>
                            {account}
                            <ord:IsDefaultAcct>{acctInfo.IsDefaultAcct}</ord:IsDefaultAcct>
                        </ord:Account>
                        {(secondAccount == null ? "" : $@"<ord:Account>
                                {secondAccount}
                                <ord:IsDefaultAcct>0</ord:IsDefaultAcct>
                            </ord:Account>")}
                        <ord:PrimaryOffering>
                            <com:OfferingId>
                                <com:OfferingId>{priOffInfo.OfferingId.OfferingId}</com:OfferingId>
                                {(!string.IsNullOrEmpty(priOffInfo.OfferingId.PurchaseSeq) ? $"<com:PurchaseSeq>{priOffInfo.OfferingId.PurchaseSeq}</com:PurchaseSeq>" : "<com:PurchaseSeq/>")}
                            </com:OfferingId>
                                {(commitment != null && !isMultiSim ? 
                                    $@"<com:Contract>
                                 <com:AgreementId>{commitment.CommitmentId.Trim()}</com:AgreementId>
                                 <com:DurationUnit>M</com:DurationUnit>
                                 <com:DurationValue>{commitment?.CommitmentPeriod}</com:DurationValue>
                             </com:Contract>" : "")}
                        </ord:PrimaryOffering>
                        {(suppOffInfo == null ? "" : $@"<ord:SupplementaryOffering>
                        <ord:OfferingInstance>
                            <com:OfferingId>
                                <com:OfferingId>{suppOffInfo.OfferingInstance.OfferingId.OfferingId}</com:OfferingId>
                            </com:OfferingId>
                        </ord:OfferingInstance>
                        <ord:EffectiveMode>
                            <com:Mode>0</com:Mode>
                            <com:EffectiveDate>{suppOffInfo.EffectiveMode.EffectiveDate}</com:EffectiveDate>
                        </ord:EffectiveMode>
                        <ord:ExpirationDate>{suppOffInfo.ExpirationDate}</ord:ExpirationDate>
                        <ord:ActiveMode>
                            <com:Mode>A</com:Mode>
                            <com:ActiveDate>{suppOffInfo.ActiveMode.ActiveDate}</com:ActiveDate>
                        </ord:ActiveMode>
                    </ord:SupplementaryOffering>")}

                    {(FNFGroup == null ? "" : $@"<ord:SupplementaryOffering>
                        <ord:OfferingInstance>
                            <com:OfferingId>
                                <com:OfferingId>{FNFGroup.FNFGroupId}</com:OfferingId>
                            </com:OfferingId>
                        </ord:OfferingInstance>
                        <ord:EffectiveMode>
                            <com:Mode>0</com:Mode>
                        </ord:EffectiveMode>
                        <ord:ExpirationDate>20370101000000</ord:ExpirationDate>
                        <ord:ActiveMode>
                            <com:Mode>A</com:Mode>
                            <com:ActiveDate>20370101000000</com:ActiveDate>
                        </ord:ActiveMode>
                    </ord:SupplementaryOffering>")}  

                        {(mnpInfo == null || isMultiSim ? "" :
                            $@"<ord:MNPPortIn>
                                <ord:MNPFlag>{(mnpInfo.MNPFlag ? 1 : 0)}</ord:MNPFlag>
                                <ord:DonorID>{mnpInfo.DonorId}</ord:DonorID>
                            </ord:MNPPortIn>")}                       
                    </ord:Subscriber>
                </ord:OrderItem>";


            var chargeFee = "";
            var trading = "";



            // Charges are added only for postpaid accounts; prepaid orders carry neither ChargeFee
            // nor Trading.
            if (acctInfo.NewAccount.PaymentType == PaymentType.Postpaid)
            {
                // The price is scaled by 10000 and truncated to int. For example, 99.5 gives
                // 995000, which is used for the unit price, the amount and every trading amount.
                var price = (int)(priOffInfo.Price * 10000);
                // The charge names the supplementary offering id when one exists, otherwise the
                // primary offering id.
                chargeFee = $@"<ord:ChargeFee>
                            <ord:ChargeItem>

                                <com:ChargeType>C_DEPOSIT_CHARGE_CODE</com:ChargeType>                            
                                <com:PayType>1</com:PayType>
                               <com:UnitPrice>{price}</com:UnitPrice>
                               <com:Quantity>1</com:Quantity>
                               <com:Amount>{price}</com:Amount>
                               <com:TaxAmount>0</com:TaxAmount>
                               <com:OfferingId>{(suppOffInfo?.OfferingInstance?.OfferingId?.OfferingId ?? priOffInfo.OfferingId.OfferingId)}</com:OfferingId>
                               <com:TransType>PAY</com:TransType>                                

                            </ord:ChargeItem>
                            
                        </ord:ChargeFee>";
                // Trading repeats the scaled price and uses the account currency for both
                // CurrencyID and OriCurrencyID.
                trading = $@"<ord:Trading>
                            <com:TradingType>PAY</com:TradingType>
                            <com:Amount>{price}</com:Amount>                                                     
                            <com:TradingDetail>                               
                               <com:TradingDetailInfo>
                                  <com:TradingMethod>1001</com:TradingMethod>
                                  <com:CurrencyID>{acctInfo.NewAccount.Currency}</com:CurrencyID>
                                  <com:Amount>{price}</com:Amount>
                                  <com:OriCurrencyID>{acctInfo.NewAccount.Currency}</com:OriCurrencyID>                                  
                                  <com:OriAmount>{price}</com:OriAmount>
                               </com:TradingDetailInfo>
                            </com:TradingDetail>
                        </ord:Trading>";
            }

            // The parts are placed in a fixed order, and a part that is empty leaves only
            // whitespace behind.
            var message = $@"<ord:CreateSaleOrderReqMsg xmlns:ord=""{XML_ORDER_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                {orderTag}
                {customerTag}
                {orderTemplate}
                {chargeFee}
                {trading}
            </ord:CreateSaleOrderReqMsg>";

            return message;
        }
        /// <summary>
        /// Builds the new-account fragments and delegates to the private builder. Non-hybrid
        /// postpaid accounts get a credit limit, two bill media and an email address, hybrid
        /// postpaid accounts get a zero credit limit, and prepaid accounts get none of these.
        /// </summary>
        public static string CreateSaleOrderMessage(CreateSaleOrderRequest request, CommitmentView commitment,bool isHybrid=false)
        {
            var acctInfo = request.OrderItem.Subscriber.Account;
            var creditLimitTag = "";

            var billMediumTag = "";
            var addressWithEmail = "";
            string singleAccount = null;

            // billMediumTag is filled only in this branch, so in a hybrid order it stays empty,
            // including inside the extra account built below.
            if (acctInfo.NewAccount.PaymentType == PaymentType.Postpaid && !isHybrid)
            {
                creditLimitTag = $"<ord:CreditLimit>{acctInfo.NewAccount.CreditLimit}</ord:CreditLimit>";
                // Two fixed bill media: one carries the order's service number and one the
                // customer's contact email, which becomes empty text when Customer or Contact is
                // null.
                billMediumTag = @"<ord:BillMedium>
                                        <com:BillMediumId>3000030</com:BillMediumId>
                                        <com:BillMediumCode>2</com:BillMediumCode>
                                        <com:BillContentType>0</com:BillContentType>
                                        <com:BillMediumInfo>" + request.Order.ServiceNumber + @"</com:BillMediumInfo>
                                    </ord:BillMedium>
                                    <ord:BillMedium>
                                        <com:BillMediumId>3000016</com:BillMediumId>
                                        <com:BillMediumCode>3</com:BillMediumCode>
                                        <com:BillContentType>0</com:BillContentType>
                                        <com:BillMediumInfo>" + request.Customer?.Contact?.Email + @"</com:BillMediumInfo>
                                    </ord:BillMedium>";
                // The service number fills both Fax1 and SmsNumber, and the null-conditional
                // operators turn missing parts into empty text.
                addressWithEmail = @"<ord:Address>
                                <com:AddressClass>2</com:AddressClass>
                                <com:AddressType>4</com:AddressType>
                                <com:Email1>"+request?.Customer?.Contact?.Email+@"</com:Email1>
                                <com:Fax1>"+request.Order?.ServiceNumber+@"</com:Fax1>
                                <com:SmsNumber>"+request.Order?.ServiceNumber+ @"</com:SmsNumber>
                             </ord:Address>";
            }
            else if (acctInfo.NewAccount.PaymentType == PaymentType.Postpaid & isHybrid)
            {
                // Hybrid postpaid: the credit limit is fixed at 0 rather than taken from the
                // request.
                creditLimitTag = "<ord:CreditLimit>0</ord:CreditLimit>";
            }
            
            // Hybrid orders get an extra account that is always postpaid with BillCycleType 15. It
            // copies title, name, currency and pay method from the request's account and is passed
            // on as secondAccount, so it becomes the non-default account.
            if (isHybrid)
            {
                singleAccount = $@"<ord:NewAccount>
                        <ord:PaymentType>{(byte)PaymentType.Postpaid}</ord:PaymentType>
                        <ord:Title>{(byte)acctInfo.NewAccount.Title}</ord:Title>
                        <ord:Name>
                            <com:FirstName>{acctInfo.NewAccount.Name.FirstName}</com:FirstName>
                            <com:MiddleName>{acctInfo.NewAccount.Name.MiddleName}</com:MiddleName>
                            <com:LastName>{acctInfo.NewAccount.Name.LastName}</com:LastName>
                        </ord:Name>
                        <ord:BillCycleType>15</ord:BillCycleType>
                        {billMediumTag}
                        <ord:Currency>{acctInfo.NewAccount.Currency}</ord:Currency>
                        <ord:AcctPayMethod>{(byte)acctInfo.NewAccount.AcctPayMethod}</ord:AcctPayMethod>
                    </ord:NewAccount>";
            }

            // The primary account keeps the request's payment type and bill cycle type; for
            // prepaid orders the bill medium, address and credit-limit slots are empty.
            var primaryAccount = $@"<ord:NewAccount>
                                <ord:PaymentType>{(byte)acctInfo.NewAccount.PaymentType}</ord:PaymentType>
                                <ord:Title>{(byte)acctInfo.NewAccount.Title}</ord:Title>
                                <ord:Name>
                                    <com:FirstName>{acctInfo.NewAccount.Name.FirstName}</com:FirstName>
                                    <com:MiddleName>{acctInfo.NewAccount.Name.MiddleName}</com:MiddleName>
                                    <com:LastName>{acctInfo.NewAccount.Name.LastName}</com:LastName>
                                </ord:Name>
                                <ord:BillCycleType>{acctInfo.NewAccount.BillCycleType}</ord:BillCycleType>
                                 {billMediumTag}
                                 {addressWithEmail}
                                <ord:Currency>{acctInfo.NewAccount.Currency}</ord:Currency>
                                <ord:InitialBalance>{acctInfo.NewAccount.InitialBalance}</ord:InitialBalance>
                                {creditLimitTag}
                                <ord:AcctPayMethod>{(byte)acctInfo.NewAccount.AcctPayMethod}</ord:AcctPayMethod>
                            </ord:NewAccount>";


            // isMultiSim is false on this path, so the contract and port-in blocks depend only on
            // their own data.
            return CreateSaleOrderMessage(request, primaryAccount, singleAccount, commitment,false,isHybrid);
        }

        /// <summary>
        /// Attaches the order to an existing account instead of creating one. Passing a null
        /// commitment and isMultiSim true drops the contract and port-in blocks. The postpaid
        /// charge check still reads Account.NewAccount, so that must be set.
        /// </summary>
        public static string CreateMultiSimSaleOrderMessage(CreateSaleOrderRequest request, string accountId)
        {
            string account = $"<ord:ExistingAcctId>{accountId}</ord:ExistingAcctId> ";
            return CreateSaleOrderMessage(request, account, null, null, true);
        }

        /// <summary>
        /// Looks an order up by id; no AccessInfo is used.
        /// </summary>
        public static string CreateRetrieveOrderMessage(string orderId)
        {
            return $@"<ord:RetrieveOrderReqMsg xmlns:ord=""{XML_ORDER_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                <ord:OrderId>{orderId}</ord:OrderId>
            </ord:RetrieveOrderReqMsg>";
        }

        /// <summary>
        /// Changes a subscriber's payment type and primary offering in one request. tCC_FLAG is
        /// written as given, and the target type is written as its int value.
        /// </summary>
        public static string ChangePaymentTypeMessage(string subId, string oldOfferId, string newOfferId, int tCC_FLAG ,PaymentType paymentType, ChangePaymentToPostpaidModel postpaidModel = null)
        {
            var postpaidTag = string.Empty;
            // The PostpaidAcct block is built only for a switch to postpaid with a non-null model;
            // a postpaid switch with a null model sends no account. The block has the fixed
            // BillCycleType 28, two bill media and LimitType 1.
            if (paymentType == PaymentType.Postpaid && postpaidModel != null) postpaidTag = $@"
             <sub:PostpaidAcct>
                <com:Account>
                    <com:AcctId>{postpaidModel.AcctId}</com:AcctId>
                    <com:AcctCode>{postpaidModel.AcctCode}</com:AcctCode>
                    <com:AcctStatus>{postpaidModel.AcctStatus}</com:AcctStatus>
                    <com:AcctName>{postpaidModel.AcctName}</com:AcctName>                    
                    <com:PaymentType>{(int)PaymentType.Postpaid}</com:PaymentType>
                    <com:Title>{(byte)postpaidModel.Title}</com:Title>
                    <com:Name>
                        <com:FirstName>{postpaidModel.Name.FirstName}</com:FirstName>
                        <com:MiddleName>{postpaidModel.Name.MiddleName}</com:MiddleName>
                        <com:LastName>{postpaidModel.Name.LastName}</com:LastName>
                    </com:Name>
                    <com:BillCycleType>28</com:BillCycleType>
                    <com:Address>
                        <com:AddressClass>2</com:AddressClass>
                        <com:AddressType>4</com:AddressType>
                        <com:Email1>{postpaidModel.Email}</com:Email1>
                        <com:Fax1>{postpaidModel.ServiceNum}</com:Fax1>
                        <com:SmsNumber>{postpaidModel.ServiceNum}</com:SmsNumber>
                    </com:Address>
                    <com:BillMedium>
                        <com:BillMediumId>3000030</com:BillMediumId>
                        <com:BillMediumCode>2</com:BillMediumCode>
                        <com:BillContentType>0</com:BillContentType>
                        <com:BillMediumInfo>{postpaidModel.ServiceNum}</com:BillMediumInfo>
                    </com:BillMedium>
                    <com:BillMedium>
                        <com:BillMediumId>3000016</com:BillMediumId>
                        <com:BillMediumCode>3</com:BillMediumCode>
                        <com:BillContentType>1</com:BillContentType>
                        <com:BillMediumInfo>{postpaidModel.Email}</com:BillMediumInfo>
                    </com:BillMedium>
                    <com:InitialBalance>{postpaidModel.InitialBalance}</com:InitialBalance>
                    <com:CreditLimit>
                        <com:LimitType>1</com:LimitType>
                        <com:LimitValue>{postpaidModel.CreditLimit}</com:LimitValue>
                    </com:CreditLimit>
                    <com:AcctPayMethod>{postpaidModel.AcctPayMethod}</com:AcctPayMethod>
                    <com:AdditionalProperty>
                        <com:Code>1</com:Code>
                        <com:Value>0</com:Value>
                    </com:AdditionalProperty>
                </com:Account>
            </sub:PostpaidAcct>";

            // subId becomes the AccessInfo object id with the default ServiceNbr type. The new
            // offering uses effective mode 0 and a fixed instance property.
            return ConstructMessageWithAccessInfo(
                $@"<sub:ChangePaymentTypeReqMsg xmlns:sub=""{XML_SUBSCRIBER_SERVICE}"" xmlns:com=""{XML_COMMON}""> 
                [REQUESTHEADER] 
                [ACCESSINFO] 
                <sub:TCC_FLAG>{tCC_FLAG}</sub:TCC_FLAG>
                <sub:ChgPaymentType>{(int)paymentType}</sub:ChgPaymentType>
                {postpaidTag}
                <sub:Offering>
                   <com:OldPrimaryOffering>
                      <com:OfferingId>{oldOfferId}</com:OfferingId>
                   </com:OldPrimaryOffering>
                   <com:NewPrimaryOffering>
                   <com:NewPrimaryOffering>
                      <com:OfferingId>
                         <com:OfferingId>{newOfferId}</com:OfferingId>
                      </com:OfferingId>
                      <com:InstanceProperty>
                         <com:PropertyCode>1</com:PropertyCode>
                         <com:PropertyType>1</com:PropertyType>
                         <com:Value>0</com:Value>
                      </com:InstanceProperty>
                   </com:NewPrimaryOffering>
                    <com:EffectiveMode>
                        <com:Mode>0</com:Mode>
                    </com:EffectiveMode>
                   </com:NewPrimaryOffering>
                </sub:Offering>
                </sub:ChangePaymentTypeReqMsg>"
                    , "sub", subId);
        }
        /// <summary>
        /// The promo code is XML-escaped; the service number is placed as given.
        /// </summary>
        public static string RedeemPromoCode(string serviceNumber, string promoCode)
        {
            return $@"<prom:RedeemPromotionReqMsg xmlns:prom=""{XML_PROMOTION_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                <prom:promotioncode>{SecurityElement.Escape(promoCode)}</prom:promotioncode>
                <prom:MSISDN>{serviceNumber}</prom:MSISDN>
             </prom:RedeemPromotionReqMsg>";
        }

        /// <summary>
        /// Creates an incoming-call blacklist entry for one blocked number. The list name is
        /// Incoming_blackList_ followed by callScreenDetailsId. The remove, activate and deactivate
        /// builders rebuild that same pattern from an int id, so they match this list only when
        /// given the same id.
        /// </summary>
        public static string CallScreenMessage_AddList(CallScreenDetailsDto model,string callScreenDetailsId)
        {
            // The time segments come from the model; CreateDatetimeRang holds the case rules.
            var datetimeRang = CreateDatetimeRang(model);
            return $@"<cal:ManageCallScreenReqMsg xmlns:cal=""{XML_CALLSCREEN_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                 <cal:AccessInfo>
                     <com:ObjectIdType>4</com:ObjectIdType>
                     <com:ObjectId>{model.msisdn}</com:ObjectId>
                 </cal:AccessInfo>
                 <!--1 to 100 repetitions:-->
                 <cal:CallScreenInfo>
                    <!--Optional:-->
                    <cal:CallScreenListName>Incoming_blackList_{callScreenDetailsId}</cal:CallScreenListName>
                    <cal:Category>1</cal:Category><!--incoming calls-->
                    <cal:CallScreenType>1</cal:CallScreenType><!--blacklist-->
                    <!--Optional:-->
                    <cal:ActionType>0</cal:ActionType><!--create list-->
                    <!--Optional:-->
                      {datetimeRang}
                    <cal:CallScreenNumberInfo>  
                       <cal:ScreenNumber>{model.BlackList.BlockedNumber}</cal:ScreenNumber>
                       <cal:CountryCode>{model.BlackList.CountryCode}</cal:CountryCode>
                       <cal:ActionType>0</cal:ActionType><!--Add a call Screen Number-->
                    </cal:CallScreenNumberInfo>
                 </cal:CallScreenInfo>
              </cal:ManageCallScreenReqMsg>";
        }

        /// <summary>
        /// Blocks a country code rather than a number, using screenDetailsId as the list name
        /// without the Incoming_blackList_ prefix. The time segment is always the single bare one,
        /// and UnBlockCountry needs the same name to remove it.
        /// </summary>
        public static string CallScreenByCountryCode(string msisdn, string countryCode, string screenDetailsId)
        {
            var datetimeRang = CreateDatetimeRang();
            return $@"<cal:ManageCallScreenReqMsg xmlns:cal=""{XML_CALLSCREEN_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
                 <cal:AccessInfo>
                     <com:ObjectIdType>4</com:ObjectIdType>
                     <com:ObjectId>{msisdn}</com:ObjectId>
                 </cal:AccessInfo>
                 <!--1 to 100 repetitions:-->
                 <cal:CallScreenInfo>
                    <!--Optional:-->
                    <cal:CallScreenListName>{screenDetailsId}</cal:CallScreenListName>
                    <cal:Category>1</cal:Category><!--incoming calls-->
                    <cal:CallScreenType>1</cal:CallScreenType><!--blacklist-->
                    <!--Optional:-->
                    <cal:ActionType>0</cal:ActionType><!--create list-->
                    <!--Optional:-->
                      {datetimeRang}
                    <cal:CallScreenNumberInfo>  
                       <cal:CountryCode>{countryCode}</cal:CountryCode>
                       <cal:ActionType>0</cal:ActionType><!--Add a call Screen Number-->
                    </cal:CallScreenNumberInfo>
                 </cal:CallScreenInfo>
              </cal:ManageCallScreenReqMsg>";
        }
        /// <summary>
        /// Turns the blacklist timing into CallScreenTimeSegInfo elements, always with segment type
        /// 0. A permanent block gets one bare segment whatever times or days are set.
        /// </summary>
        private static string CreateDatetimeRang(CallScreenDetailsDto model)
        {
            string datetimeRang = string.Empty;
            if (model.BlackList.IsBlockedPermanently)
            {
                datetimeRang = @"<cal:CallScreenTimeSegInfo>
               <cal:CallScreenTimeSegType>0</cal:CallScreenTimeSegType>
                                    </cal:CallScreenTimeSegInfo>";
            }
            else
            {
                // No times and no days also give the single bare segment, the same as a permanent
                // block.
                if (model.BlackList.StartTime == null && model.BlackList.EndTime == null && model.BlackList.BlockedDays == null)
                {
                    datetimeRang = @"<cal:CallScreenTimeSegInfo>
               <cal:CallScreenTimeSegType>0</cal:CallScreenTimeSegType>
                                    </cal:CallScreenTimeSegInfo>";
                }
                else if (model.BlackList.StartTime == null && model.BlackList.EndTime == null)
                {
                    // Days only: the day list written here is the dto's own BlockedDays,
                    // interpolated through its string form.
                    datetimeRang = $@"<cal:CallScreenTimeSegInfo>
               <cal:CallScreenTimeSegType>0</cal:CallScreenTimeSegType>
               <cal:CallScreenEnumWeekDay>{model.BlockedDays}</cal:CallScreenEnumWeekDay>
                                    </cal:CallScreenTimeSegInfo>";
                }
                else if (model.BlackList.StartTime != null && model.BlackList.EndTime != null)
                {
                    // Both times set and no days: one segment carrying the two times as given.
                    if (model.BlackList.BlockedDays == null)
                    {
                        datetimeRang = $@"<cal:CallScreenTimeSegInfo>
               <cal:CallScreenTimeSegType>0</cal:CallScreenTimeSegType>
               <cal:CallScreenStartTime>{model.BlackList.StartTime}</cal:CallScreenStartTime>
               <cal:CallScreenEndTime>{model.BlackList.EndTime}</cal:CallScreenEndTime>
                                        </cal:CallScreenTimeSegInfo> ";
                    }
                    else
                    {
                        // Both times and days set: one segment per day, each time prefixed with
                        // the day's int value and a space. A day of 2 with a StartTime rendered as
                        // 08:00 gives 2 08:00. An empty day list yields an empty string.
                        foreach (var day in model.BlackList.BlockedDays)
                        {
                            datetimeRang += $@"<cal:CallScreenTimeSegInfo>
               <cal:CallScreenTimeSegType>0</cal:CallScreenTimeSegType>
               <cal:CallScreenStartTime>{(int)day} {model.BlackList.StartTime}</cal:CallScreenStartTime>
               <cal:CallScreenEndTime>{(int)day} {model.BlackList.EndTime}</cal:CallScreenEndTime>
                          </cal:CallScreenTimeSegInfo>";
                        }
                    }
                }
            }
            // If only one of StartTime and EndTime is set, no branch matches, so the result is
            // empty and the request carries no time segment.
            return datetimeRang;
        }
        /// <summary>
        /// Overload for country blocks: always returns the bare type-0 segment.
        /// </summary>
        private static string CreateDatetimeRang()
        {
            string datetimeRang = string.Empty;

            datetimeRang = @"<cal:CallScreenTimeSegInfo>
                          <cal:CallScreenTimeSegType>0</cal:CallScreenTimeSegType>
                </cal:CallScreenTimeSegInfo>";
            return datetimeRang;
        }

        /// <summary>
        /// Queries the MSISDN's lists with CallScreenType B; the AccessInfo block is written inline
        /// with object id type 4.
        /// </summary>
        public static string ManageCallScreenMessage_Query(string msisdn)
        {
            return $@"<cal:QueryCallScreenReqMsg>
         [REQUESTHEADER]
         <cal:AccessInfo>
            <com:ObjectIdType>4</com:ObjectIdType>
            <com:ObjectId>{msisdn}</com:ObjectId>
         </cal:AccessInfo>
         <cal:CallScreenType>B</cal:CallScreenType>
         </cal:QueryCallScreenReqMsg>";
        }

        /// <summary>
        /// Removes the list Incoming_blackList_{id} with ActionType 1. The id must equal the
        /// callScreenDetailsId used when the list was added.
        /// </summary>
        public static string CallScreenMessage_RemoveList(int id, string msisdn)
        {
            return string.Format(@"<cal:ManageCallScreenReqMsg xmlns:cal=""{0}"" xmlns:com=""{1}"">
         [REQUESTHEADER]
              <cal:AccessInfo>
            <com:ObjectIdType>4</com:ObjectIdType>
            <com:ObjectId>{2}</com:ObjectId>
         </cal:AccessInfo>
         <!--1 to 100 repetitions:-->
         <cal:CallScreenInfo>
            <!--Optional:-->
            <cal:CallScreenListName>Incoming_blackList_{3}</cal:CallScreenListName>
               <cal:Category>1</cal:Category><!--incoming calls-->
               <cal:CallScreenType>1</cal:CallScreenType><!--blacklist-->
            <!--Optional:-->
            <cal:ActionType>1</cal:ActionType>
            <!--Optional:-->
            <cal:CallScreenTimeSegInfo>
               <cal:CallScreenTimeSegType>0</cal:CallScreenTimeSegType>
            </cal:CallScreenTimeSegInfo>
         </cal:CallScreenInfo>
      </cal:ManageCallScreenReqMsg>", XML_CALLSCREEN_SERVICE, XML_COMMON, msisdn, id);
        }

        /// <summary>
        /// Removes a country block by its bare list name, which must be the same name passed to
        /// CallScreenByCountryCode.
        /// </summary>
        public static string UnBlockCountry(string callScreenDetails, string msisdn)
        {
            return $@"<cal:ManageCallScreenReqMsg xmlns:cal=""{XML_CALLSCREEN_SERVICE}"" xmlns:com=""{XML_COMMON}"">
         [REQUESTHEADER]
              <cal:AccessInfo>
            <com:ObjectIdType>4</com:ObjectIdType>
            <com:ObjectId>{msisdn}</com:ObjectId>
         </cal:AccessInfo>
         <!--1 to 100 repetitions:-->
         <cal:CallScreenInfo>
            <!--Optional:-->
            <cal:CallScreenListName>{callScreenDetails}</cal:CallScreenListName>
               <cal:Category>1</cal:Category><!--incoming calls-->
               <cal:CallScreenType>1</cal:CallScreenType><!--blacklist-->
            <!--Optional:-->
            <cal:ActionType>1</cal:ActionType>
            <!--Optional:-->
            <cal:CallScreenTimeSegInfo>
               <cal:CallScreenTimeSegType>0</cal:CallScreenTimeSegType>
            </cal:CallScreenTimeSegInfo>
         </cal:CallScreenInfo>
      </cal:ManageCallScreenReqMsg>";
        }

        /// <summary>
        /// Activates the list named from id in the same way as removal. The argument order is
        /// msisdn then id, the reverse of CallScreenMessage_RemoveList.
        /// </summary>
        public static string CallScreenMessage_ActivateList(string msisdn, int id)
        {
            return string.Format(@"<cal:ManageCallScreenReqMsg xmlns:cal=""{0}"" xmlns:com=""{1}"">
                [REQUESTHEADER]
                 <cal:AccessInfo>
                    <com:ObjectIdType>4</com:ObjectIdType>
                    <com:ObjectId>{2}</com:ObjectId>
                 </cal:AccessInfo>
             <!--1 to 100 repetitions:-->
                 <cal:CallScreenInfo>
                    <!--Optional:-->
                    <cal:CallScreenListName>Incoming_blackList_{3}</cal:CallScreenListName>
                    <cal:Category>1</cal:Category><!--incomming-->
                    <cal:CallScreenType>1</cal:CallScreenType><!--blacklicst-->
                    <!--Optional:-->
                    <cal:ActionType>3</cal:ActionType><!--Activate-->
                    <!--Optional:-->
                    <cal:CallScreenTimeSegInfo>
                       <cal:CallScreenTimeSegType>0</cal:CallScreenTimeSegType>
                    </cal:CallScreenTimeSegInfo>
                 </cal:CallScreenInfo>
            </cal:ManageCallScreenReqMsg>", XML_CALLSCREEN_SERVICE, XML_COMMON, msisdn, id);
        }

        /// <summary>
        /// Deactivation counterpart of the activation message, with the same list naming and
        /// argument order.
        /// </summary>
        public static string CallScreenMessage_DeactivateList(string msisdn, int id)
        {
            return string.Format(@"<cal:ManageCallScreenReqMsg xmlns:cal=""{0}"" xmlns:com=""{1}"">
                [REQUESTHEADER]
                   <cal:AccessInfo>
                        <com:ObjectIdType>4</com:ObjectIdType>
                        <com:ObjectId>{2}</com:ObjectId>
                     </cal:AccessInfo>
                     <!--1 to 100 repetitions:-->
                     <cal:CallScreenInfo>
                        <!--Optional:-->
                        <cal:CallScreenListName>Incoming_blackList_{3}</cal:CallScreenListName>
                        <cal:Category>1</cal:Category>
                        <cal:CallScreenType>1</cal:CallScreenType>
                        <!--Optional:-->
                        <cal:ActionType>4</cal:ActionType><!--Deactivate-->
                        <!--Optional:-->
                        <cal:CallScreenTimeSegInfo>
                           <cal:CallScreenTimeSegType>0</cal:CallScreenTimeSegType>
                        </cal:CallScreenTimeSegInfo>
                     </cal:CallScreenInfo>
                  </cal:ManageCallScreenReqMsg>", XML_CALLSCREEN_SERVICE, XML_COMMON, msisdn, id);
        }

        /// <summary>
        /// Changes subscriber status, writing operatorType as OperateType. AccessInfo is written
        /// inline with object id type 4, so the template has no [ACCESSINFO] marker and the
        /// replacement call returns it unchanged.
        /// </summary>
        public static string SuspendLine(string msisdn, int operatorType)
        {
            return ConstructMessageWithAccessInfo(string.Format(@"<sub:ChangeSubStatusReqMsg xmlns:sub=""{0}"" xmlns:com=""{1}"">
             [REQUESTHEADER]
            <sub:AccessInfo>
            <com:ObjectIdType>4</com:ObjectIdType>
            <com:ObjectId>{2}</com:ObjectId>
            </sub:AccessInfo>
            <sub:OperateType>{3}</sub:OperateType>
            </sub:ChangeSubStatusReqMsg>", XML_SUBSCRIBER_SERVICE, XML_COMMON, msisdn, operatorType), "sub", msisdn);
        }

        /// <summary>
        /// Same body as CancelSupplementaryOfferingMessage with ExpireMode fixed at 0; newOfferId
        /// names the offering being removed.
        /// </summary>
        public static string DeleteSupplementaryOfferingMessage(string objectId, string newOfferId)
        {
            return ConstructMessageWithAccessInfo(
                $@"<off:ChangeSupplementaryOfferingReqMsg xmlns:off=""{XML_OFFERING_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                    [REQUESTHEADER]
                    [ACCESSINFO]
                     <off:DeleteOffering>
                        <off:OfferingId>
                            <com:OfferingId>{newOfferId}</com:OfferingId>
                        </off:OfferingId>
                       <off:ExpireMode>
                     <off:Mode>0</off:Mode>
                    </off:ExpireMode>
                  </off:DeleteOffering>
                </off:ChangeSupplementaryOfferingReqMsg>", "off", objectId, ObjectIdType.ServiceNbr);
        }

        /// <summary>
        /// Deactivates the line, writing reason as given. As in SuspendLine, AccessInfo is inline,
        /// so the replacement step changes nothing.
        /// </summary>
        public static string CancelLine(string msisdn, string reason)
        {
            return ConstructMessageWithAccessInfo($@"<sub:DeactivateSubReqMsg xmlns:sub=""{XML_SUBSCRIBER_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                [REQUESTHEADER]
               <sub:AccessInfo>
            <com:ObjectIdType>4</com:ObjectIdType>
            <com:ObjectId>{msisdn}</com:ObjectId>
         </sub:AccessInfo>
                <sub:Reason>{reason}</sub:Reason>
             </sub:DeactivateSubReqMsg>", "sub", msisdn);
        }

        /// <summary>
        /// Sets the credit limit by service number with ActionType 2 and CreditLimitType 1.
        /// limitValue is a decimal written by string.Format with the current culture, with no
        /// scaling.
        /// </summary>
        public static string ChangeAccountCreditLimit(string msisdn, decimal limitValue)
        {
            return ConstructMessageWithAccessInfo(string.Format(@"<acc:ChangeAccountCreditLimitReqMsg xmlns:acc=""{0}"" xmlns:com=""{1}"">
         [REQUESTHEADER]
 
         <acc:Account>
             <acc:ServiceNo>{2}</acc:ServiceNo>
             <acc:CreditLimit>
             <acc:ActionType>2</acc:ActionType>
             <acc:CreditLimitType>1</acc:CreditLimitType>
             <acc:LimitValue>{3}</acc:LimitValue>
             </acc:CreditLimit>
        </acc:Account>
        </acc:ChangeAccountCreditLimitReqMsg>", XML_ACCOUNT_SERVICE, XML_COMMON, msisdn, limitValue), "acc", msisdn);
        }

        /// <summary>
        /// Adds a sharing relation from msisdn to desMsisdn for one free-unit offering. The share
        /// limit is fixed at 10000 with cycle type B, in the caller's measure unit. No AccessInfo
        /// marker is used.
        /// </summary>
        public static string ModifyRscRelationMessage(string msisdn, string desMsisdn, string freeUnitOfferId, string freeUnitType, string measureUnit)
        {
            return $@"<bcs:ChangeRscRelationRequestMsg xmlns:bcs=""{XML_BCS_SERVICE}"" xmlns:cbs=""{XML_COMMON_CBS}""  xmlns:bcc=""{XML_COMMON_BCC}"">

                [REQUESTHEADER]
                
                <ChangeRscRelationRequest>

                <bcs:SubAccessCode>
                <bcc:PrimaryIdentity>{msisdn}</bcc:PrimaryIdentity>
                </bcs:SubAccessCode>

                <bcs:RscRelation>
                <bcs:AddRelation>
                <bcc:RelationObjType>S</bcc:RelationObjType>

                <bcc:RelationDestIdentify>
                <bcc:SubIdentify>
                <bcc:PrimaryIdentity>{desMsisdn}</bcc:PrimaryIdentity>
                </bcc:SubIdentify>
                </bcc:RelationDestIdentify>

                <bcc:OfferingKey>

                  <bcc:OfferingID>{freeUnitOfferId}</bcc:OfferingID>
                </bcc:OfferingKey>

                <bcc:FreeUnitType>{freeUnitType}</bcc:FreeUnitType>
               
                <bcc:ShareLimit>
                <bcc:LimitCycleType>B</bcc:LimitCycleType>
                <bcc:LimitValue>10000</bcc:LimitValue>
                <bcc:MeasureUnit>{measureUnit}</bcc:MeasureUnit>
                </bcc:ShareLimit>
          
                </bcs:AddRelation>           
                </bcs:RscRelation>
             </ChangeRscRelationRequest>

            </bcs:ChangeRscRelationRequestMsg>";
        }

        /// <summary>
        /// Removes the sharing relation of freeUnitType between parentMsisdn and jouniorMsisdn,
        /// both placed as given.
        /// </summary>
        public static string DeleteRscRelationMessage(string parentMsisdn, string jouniorMsisdn, string freeUnitType)
        {
            return $@"<bcs:ChangeRscRelationRequestMsg xmlns:bcs=""{XML_BCS_SERVICE}"" xmlns:cbs=""{XML_COMMON_CBS}"" xmlns:bcc=""{XML_COMMON_BCC}"">
                [REQUESTHEADER]
                
               <ChangeRscRelationRequest>
                  <bcs:SubAccessCode>
                  <bcc:PrimaryIdentity>{parentMsisdn}</bcc:PrimaryIdentity>
                  </bcs:SubAccessCode>

                  <bcs:RscRelation>
                  <bcs:DelRelation>

                  <bcs:RelationObjType>S</bcs:RelationObjType>

                  <bcs:RelationDestIdentify>
                  <bcs:SubIdentify>
                  <bcc:PrimaryIdentity>{jouniorMsisdn}</bcc:PrimaryIdentity>
                  </bcs:SubIdentify>
                  </bcs:RelationDestIdentify>
                  
                  <bcs:FreeUnitType>{freeUnitType}</bcs:FreeUnitType>
                  </bcs:DelRelation>
                  </bcs:RscRelation>

            </ChangeRscRelationRequest>
            </bcs:ChangeRscRelationRequestMsg>";
        }

        /// <summary>
        /// Changes a member of a friends-and-family group. operationType is compared with
        /// LineOperatorTypes values: Edit builds a modify element, Add an add element, and any
        /// other value, unknown ones included, builds a delete element.
        /// </summary>
        public static string ChangeFNFNumMessage(string parentMsisdn, string jouniorMsisdn, string groupId, string newOfferId, int operationType)
        {

            string groupOperator;
            switch (operationType)
            {
                case (int)LineOperatorTypes.Edit:
                    // The old number in the modify element is the literal ?; only the new number
                    // and the group id come from the arguments.
                    groupOperator = @"<fnf:ModifyFNFNum>
                    <fnf:OldFNFNum>?</fnf:OldFNFNum>
                    <fnf:NewFNFNum>" + jouniorMsisdn + @"</fnf:NewFNFNum>
                    <fnf:FNFGroupId>" + groupId + @"</fnf:FNFGroupId>
                </fnf:ModifyFNFNum>";
                    break;
                case (int)LineOperatorTypes.Add:
                    groupOperator = @"<fnf:AddFNFNum>
                    <fnf:FNFNum>" + jouniorMsisdn + @"</fnf:FNFNum>
                    <fnf:FNFGroupId>" + groupId + @"</fnf:FNFGroupId>
                 </fnf:AddFNFNum>";
                    break;
                default:
                    groupOperator = @"<fnf:DeleteFNFNum>
                    <fnf:FNFNum>" + jouniorMsisdn + @"</fnf:FNFNum>
                    <fnf:FNFGroupId>" + groupId + @"</fnf:FNFGroupId>
                </fnf:DeleteFNFNum>";
                    break;
            }

            // The chosen operation element is concatenated between the interpolated head and the
            // literal tail of the template, and parentMsisdn keys the AccessInfo block.
            return ConstructMessageWithAccessInfo($@"<fnf:ChangeFNFNumReqMsg xmlns:fnf=""{XML_FNF_SERVICE}"" xmlns:com=""{XML_COMMON}"">
                    [REQUESTHEADER]
                    [ACCESSINFO]

                 <fnf:FNFOffering>
                    <fnf:FNFOfferingId>
                    <com:OfferingId>{newOfferId}</com:OfferingId>
                </fnf:FNFOfferingId>

                " + groupOperator + @"
            </fnf:FNFOffering>
          </fnf:ChangeFNFNumReqMsg>", "fnf", parentMsisdn);
        }


        /// <summary>
        /// Changes the payment relation between account accId and msisdn. Quota type 1, quota
        /// 500000 and service type -1 are fixed, and actionType is written as given.
        /// </summary>
        public static string ChangePaymentRelationMessage(long accId, string msisdn, int actionType)
        {
            return string.Format(@"<sub:ChangePaymentRelationReqMsg xmlns:sub=""{0}"" xmlns:com=""{1}""> 
                [REQUESTHEADER] 
                <sub:acctId>{2}</sub:acctId>
         <sub:ServiceNo>{3}</sub:ServiceNo>

         <sub:PaymentRelation>
            <sub:QuotaType>1</sub:QuotaType>
            <sub:QuotaValue>500000</sub:QuotaValue>
            <sub:ServiceType>-1</sub:ServiceType>
            <sub:ActionType>{4}</sub:ActionType>
          
         </sub:PaymentRelation>
                </sub:ChangePaymentRelationReqMsg>", XML_SUBSCRIBER_SERVICE, XML_COMMON, accId, msisdn, actionType);
        }
    }
}
