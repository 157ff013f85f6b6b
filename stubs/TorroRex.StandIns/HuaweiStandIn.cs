// Stand-in for the Huawei BSS (SOAP over HTTP, base URL Huawei:URL): reads each request by the root element of its
// SOAP body, keeps in memory the customers, subscribers, offerings, balances and orders that requests create (or a
// test seeds through HuaweiStandIn.Store), and answers in the shape the back end's response models parse, with the
// BSS result codes: 0000 on success, the BSS error code where the request is wrong.
// Also the Huawei CSP trouble-ticket interface (SOAP 1.2, base URL HuaweiTroubleTickets:URL, /huawei-tt/…): createNewTT,
// queryTTDetail and queryTTList against the tickets created (HuaweiStandIn.TroubleTickets), result code 0 on success.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TorroRex.StandIns
{
    public static class HuaweiStandIn
    {
        public const string SUCCESS = "0000";
        public const string SUBSCRIBER_DOES_NOT_EXIST = "1211000305";
        public const string CUSTOMER_DOES_NOT_EXIST = "1211000336";
        public const string ORDER_ID_ALREADY_EXISTS = "1211000764";
        public const string STATUS_IN_CORRECT = "1231000149";
        public const string RESOURCE_SOLD = "1231000178";
        public const string UNSUPPORTED = "1211000215";
        public const int SUBSCRIBER_DOES_NOT_EXIST_CODE = 102010220;
        public const int ACCOUNT_DOES_NOT_EXIST_CODE = 102010221;
        public const string ACCOUNT_IS_NOT_BELONGS_TO_CUSTOMER = "1211000273";
        public const string INVALID_PIN = "20000002";
        public const string VOUCHER_USED = "20000005";
        public const string NO_OFFERING_RELATION = "1211000952";
        public const string ALREADY_SUBSCRIBED = "1221080076";
        public const string NOT_SUBSCRIBED_OFFERING = "1219081813";
        public const string RELATIONSHIP_ALREADY_SET = "1211000012";
        public const string INVALID_PAYMENT_RELATION = "1211992089";
        public const string FNF_NUMBER_REPEATED = "1212000101";
        public const string NO_DATA_MODIFIED = "1211000215";
        public const string NO_AVAILABLE_ESIM = "1219999605";
        public const string BLACKLIST_NAME_EXISTS = "1211002053";
        public const string NUMBER_IN_BLACKLIST = "1211002059";
        public const int RELATION_DOES_NOT_EXIST_CODE = 102010230;

        public static readonly HuaweiStore Store = new HuaweiStore();

        public static void MapHuawei(this WebApplication app)
        {
            app.MapGet("/huawei/bills/{**name}", (string name) =>
                BillFiles.TryGetValue(System.IO.Path.GetFileName(name), out var file) ? Results.File(file, "application/pdf") : Results.NotFound());
            app.MapPost("/huawei/{**path}", async (HttpContext context) =>
            {
                BillsUrl = $"{context.Request.Scheme}://{context.Request.Host}/huawei/bills/";
                using var reader = new StreamReader(context.Request.Body);
                var envelope = XDocument.Parse(await reader.ReadToEndAsync());
                var message = envelope.Root.Elements().First(e => e.Name.LocalName == "Body").Elements().First();
                var answer = Answer(message);
                context.Response.ContentType = "text/xml; charset=utf-8";
                await context.Response.WriteAsync(answer);
            });
        }

        // Trouble tickets (CSP): serial number → ticket
        public static readonly ConcurrentDictionary<string, HuaweiTroubleTicket> TroubleTickets = new ConcurrentDictionary<string, HuaweiTroubleTicket>();

        public static void MapHuaweiTroubleTickets(this WebApplication app)
        {
            app.MapPost("/huawei-tt/{**path}", async (HttpContext context) =>
            {
                using var reader = new StreamReader(context.Request.Body);
                var envelope = XDocument.Parse(await reader.ReadToEndAsync());
                var message = envelope.Root.Elements().First(e => e.Name.LocalName == "Body").Elements().First();
                var request = Child(message, "arg0");
                string answer = message.Name.LocalName switch
                {
                    "createNewTT" => CreateTroubleTicket(Child(Child(request, "CreateTroubleTicketRequest"), "TTInfo")),
                    "queryTTDetail" => QueryTroubleTicket(Value(request, "serialNumber")),
                    "queryTTList" => QueryTroubleTickets(Child(request, "QueryTTListRequest")),
                    _ => TicketReply("faultResponse", "1", "operation not supported by the stand-in", "")
                };
                context.Response.ContentType = "application/soap+xml; charset=utf-8";
                await context.Response.WriteAsync(answer);
            });
        }

        private static string CreateTroubleTicket(XElement info)
        {
            string number = Value(info, "handleNumber");
            if (string.IsNullOrEmpty(number) || string.IsNullOrEmpty(Value(info, "troubleTitle")))
            {
                return TicketReply("createNewTTResponse", "1", "The handle number and the title are mandatory.", "");
            }
            var ticket = new HuaweiTroubleTicket
            {
                SerialNumber = "TT" + Store.NextId(),
                ServiceNumber = number,
                Title = Value(info, "troubleTitle"),
                Description = Value(info, "ttDescription"),
                AcceptTime = DateTime.Now
            };
            TroubleTickets[ticket.SerialNumber] = ticket;
            return TicketReply("createNewTTResponse", "0", "success", E("SerialNumber", ticket.SerialNumber));
        }

        private static string QueryTroubleTicket(string serialNumber)
        {
            var ticket = TroubleTickets.GetValueOrDefault(serialNumber ?? "");
            return ticket == null
                ? TicketReply("queryTTDetailResponse", "1", "The trouble ticket does not exist.", "")
                : TicketReply("queryTTDetailResponse", "0", "success", E("Message", TicketFields(ticket)));
        }

        private static string QueryTroubleTickets(XElement query)
        {
            var from = DateTime.Parse(Value(query, "beginAcceptTime"), System.Globalization.CultureInfo.InvariantCulture);
            var to = DateTime.Parse(Value(query, "endAcceptTime"), System.Globalization.CultureInfo.InvariantCulture);
            int size = int.Parse(Value(query, "pageLength"));
            int page = Math.Max(int.Parse(Value(query, "beginPage")), 1);
            var tickets = TroubleTickets.Values
                .Where(t => t.ServiceNumber == Value(query, "subsNumber") && t.AcceptTime >= from && t.AcceptTime <= to)
                .OrderBy(t => t.AcceptTime).ToList();
            return TicketReply("queryTTListResponse", "0", "success", E("Message", E("TotalCount", tickets.Count) +
                string.Concat(tickets.Skip((page - 1) * size).Take(size).Select(t => E("TTInfo", E("SerialNumber", t.SerialNumber) + E("Status", t.Status) + E("AcceptTime", t.AcceptTime.ToString("yyyy-MM-dd HH:mm:ss")))))));
        }

        private static string TicketFields(HuaweiTroubleTicket ticket)
        {
            return E("SerialNumber", ticket.SerialNumber) + E("Title", ticket.Title) + E("Description", ticket.Description) +
                   E("Status", ticket.Status) + E("AcceptTime", ticket.AcceptTime.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        private static string TicketReply(string root, string code, string message, string body)
        {
            return "<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\"><soap:Body>" +
                   $"<ns:{root} xmlns:ns=\"http://service.csp.huawei.com\"><Return><ResponseHeader><ResultCode>{code}</ResultCode>" +
                   $"<ResultDesc>{SecurityElement.Escape(message)}</ResultDesc></ResponseHeader>{body}</Return></ns:{root}></soap:Body></soap:Envelope>";
        }

        // Bill files (the BillHistoryFile client): the PDF bytes a test stores under a file name.
        public static readonly ConcurrentDictionary<string, byte[]> BillFiles = new ConcurrentDictionary<string, byte[]>();

        // The bill file list gives the absolute address the back end downloads each file from.
        private static string BillsUrl;

        private static string Answer(XElement request)
        {
            string root = request.Name.LocalName;
            lock (Store)
            {
                return root switch
                {
                    "QueryCustInfoReqMsg" => QueryCustomer(request),
                    "QuerySubInfoReqMsg" => QuerySubscriber(request, "QuerySubInfoRspMsg"),
                    "QuerySubAllInfoReqMsg" => QuerySubscriber(request, "QuerySubAllInfoRspMsg"),
                    "QueryEntityIdsReqMsg" => QueryEntityIds(request),
                    "ChangeSubInfoReqMsg" => ChangeSubscriber(request),
                    "QueryMNPOrderReqMsg" => QueryMnpOrder(request),
                    "CreateSaleOrderReqMsg" => CreateSaleOrder(request),
                    "RetrieveOrderReqMsg" => RetrieveOrder(request),
                    "ChangeSubSIMReqMsg" => ChangeSim(request),
                    "QueryAvailableNumberReqMsg" => QueryAvailableNumbers(request),
                    "QuerySIMStatusReqMsg" => QuerySimStatus(request),
                    "OperateMsisdnReqMsg" => OperateMsisdn(request),
                    "QueryPurchasedPrimaryOfferingReqMsg" => QueryPurchasedOfferings(request, true),
                    "QueryPurchasedSupplementaryOfferingReqMsg" => QueryPurchasedOfferings(request, false),
                    "ChangePrimaryOfferingReqMsg" => ChangePrimaryOffering(request),
                    "ChangeSupplementaryOfferingReqMsg" => ChangeSupplementaryOffering(request),
                    "ChangePaymentTypeReqMsg" => ChangePaymentType(request),
                    "ChangeAccountCreditLimitReqMsg" => ChangeCreditLimit(request),
                    "RechargeByCashReqMsg" => RechargeByCash(request),
                    "RechargeByVoucherReqMsg" => RechargeByVoucher(request),
                    "QueryRechargeLogReqMsg" => QueryRechargeLog(request),
                    "QueryBalanceAndFreeUnitReqMsg" => QueryBalance(request),
                    "QueryUnbilledAmountReqMsg" => QueryUnbilled(request),
                    "QueryAcctInfoReqMsg" => QueryAccount(request),
                    "QueryInvoiceReqMsg" => QueryInvoices(request),
                    "CalOneOffFeeReqMsg" => CalculateOneOffFee(request),
                    "QueryCDRReqMsg" => QueryCdrs(request),
                    "QueryHistoryBillFileReqMsg" => QueryBillFile(request),
                    "AdjustmentRequestMsg" => Adjust(request),
                    "PaymentRequestMsg" => Pay(request),
                    "TransferBalanceRequestMsg" => Transfer(request),
                    "ChangeRscRelationRequestMsg" => ChangeSharedBenefits(request),
                    "ChangeFNFNumReqMsg" => ChangeFnfNumber(request),
                    "ChangePaymentRelationReqMsg" => ChangePaymentRelation(request),
                    "ChangeCustProfileReqMsg" => ChangeCustomerProfile(request),
                    "PickESimRequest" => PickEsim(request),
                    "ManageCallScreenReqMsg" => ManageCallScreen(request),
                    "ChangeSubStatusReqMsg" => ChangeSubscriberStatus(request),
                    "DeactivateSubReqMsg" => DeactivateSubscriber(request),
                    _ => Reply(root.Replace("ReqMsg", "RspMsg"), UNSUPPORTED, "operation not supported by the stand-in")
                };
            }
        }

        // Customers

        private static string QueryCustomer(XElement request)
        {
            HuaweiCustomer customer = null;
            string serviceNumber = Value(request, "ServiceNumber");
            if (serviceNumber != null)
            {
                var subscriber = Store.FindSubscriber(serviceNumber);
                customer = subscriber == null ? null : Store.Customers.GetValueOrDefault(subscriber.CustId);
            }
            else
            {
                string idNum = Value(Child(request, "Certificate"), "IdNum");
                customer = Store.Customers.Values.FirstOrDefault(c => c.IdNum == idNum);
            }
            if (customer == null)
            {
                return Reply("QueryCustInfoRspMsg", CUSTOMER_DOES_NOT_EXIST, "The customer does not exist.");
            }
            return Reply("QueryCustInfoRspMsg", E("Customer",
                E("CustId", customer.CustId) + E("Status", customer.Status) + E("Nationality", customer.Nationality) +
                E("Certificate", E("IdType", customer.IdType) + E("IdNum", customer.IdNum)) +
                E("Name", E("FirstName", customer.FirstName) + E("MiddleName", customer.MiddleName) + E("LastName", customer.LastName))));
        }

        // Subscribers

        private static string QuerySubscriber(XElement request, string response)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply(response, SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            return Reply(response, E("Subscriber", SubscriberFields(subscriber)));
        }

        private static string SubscriberFields(HuaweiSubscriber s)
        {
            return E("SubId", s.SubId) + E("ServiceNumber", s.ServiceNumber) + E("ICCID", s.ICCID) + E("IMSI", s.IMSI) +
                   E("Status", s.Status) + E("AcctId", s.AcctId) + E("CustId", s.CustId) + E("PaymentType", s.PaymentType) +
                   E("Language", s.Language) + E("WrittenLanguage", s.WrittenLanguage) + E("IMEI", s.IMEI) +
                   E("PrimaryOfferingId", s.PrimaryOfferingId) + E("SubStatus", s.Status);
        }

        private static string QueryEntityIds(XElement request)
        {
            var subscriber = Store.FindSubscriber(Value(request, "ServiceNum"));
            if (subscriber == null)
            {
                return Reply("QueryEntityIdsRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            return Reply("QueryEntityIdsRspMsg", E("SubId", subscriber.SubId) + E("CustId", subscriber.CustId) + E("AcctId", subscriber.AcctId));
        }

        private static string ChangeSubscriber(XElement request)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply("ChangeSubInfoRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            var changes = Child(request, "Subscriber");
            subscriber.Language = Value(changes, "Language") ?? subscriber.Language;
            subscriber.WrittenLanguage = Value(changes, "WrittenLanguage") ?? subscriber.WrittenLanguage;
            subscriber.IMEI = Value(changes, "IMEI") ?? subscriber.IMEI;
            return Reply("ChangeSubInfoRspMsg", "");
        }

        // Suspension and resume (OperateType 0: two-way barred, 1: active again) and line cancellation

        private static string ChangeSubscriberStatus(XElement request)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply("ChangeSubStatusRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            subscriber.Status = Value(request, "OperateType") == "0" ? "4" : "2";
            return Reply("ChangeSubStatusRspMsg", "");
        }

        private static string DeactivateSubscriber(XElement request)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply("DeactivateSubRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            Store.Subscribers.TryRemove(subscriber.SubId, out _);
            return Reply("DeactivateSubRspMsg", E("OrderId", Store.AddOrder(null, subscriber.ServiceNumber, "DeactivateSub").OrderId));
        }

        private static string QueryMnpOrder(XElement request)
        {
            var subscriber = Store.FindSubscriber(Value(request, "ServiceNumber"));
            if (subscriber == null)
            {
                return Reply("QueryMNPOrderRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            // MNPStatus: 0 completed, 1 cancelled, 2 rejected, 3 still in progress
            int mnpStatus = Array.IndexOf(new[] { "Completed", "Cancelled", "Rejected" }, subscriber.MnpOrderStatus);
            return Reply("QueryMNPOrderRspMsg", E("ServiceNumber", subscriber.ServiceNumber) + E("OrderStatus", subscriber.MnpOrderStatus) +
                E("MNPOrderInfo", E("MNPStatus", mnpStatus < 0 ? 3 : mnpStatus)));
        }

        // Customer profile: additional properties (esim_email); an unchanged value answers "no data modified"

        private static string ChangeCustomerProfile(XElement request)
        {
            var changes = Child(request, "Customer");
            var customer = long.TryParse(Value(changes, "CustId"), out long custId) ? Store.Customers.GetValueOrDefault(custId) : null;
            if (customer == null)
            {
                return Reply("ChangeCustProfileRspMsg", CUSTOMER_DOES_NOT_EXIST, "The customer does not exist.");
            }
            bool modified = false;
            foreach (var property in changes.Elements().Where(e => e.Name.LocalName == "AdditionalProperty"))
            {
                string code = Value(property, "Code");
                string value = Value(property, "Value");
                modified |= customer.Properties.GetValueOrDefault(code) != value;
                customer.Properties[code] = value;
            }
            return modified ? Reply("ChangeCustProfileRspMsg", "") : Reply("ChangeCustProfileRspMsg", NO_DATA_MODIFIED, "No data is modified.");
        }

        // Blue family: FNF groups and payment relations (the parent's account pays for the junior's line)

        private static string ChangeFnfNumber(XElement request)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply("ChangeFNFNumRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            var offering = Child(request, "FNFOffering");
            var add = Child(offering, "AddFNFNum");
            var delete = Child(offering, "DeleteFNFNum");
            var operation = add ?? delete;
            if (operation == null)
            {
                return Reply("ChangeFNFNumRspMsg", UNSUPPORTED, "operation not supported by the stand-in");
            }
            string group = Value(operation, "FNFGroupId");
            string number = Value(operation, "FNFNum");
            if (!subscriber.FnfGroups.TryGetValue(group, out var members))
            {
                members = subscriber.FnfGroups[group] = new HashSet<string>();
            }
            if (add != null && !members.Add(number))
            {
                return Reply("ChangeFNFNumRspMsg", FNF_NUMBER_REPEATED, "The FNF number cannot be repeated.");
            }
            if (delete != null && !members.Remove(number))
            {
                return Reply("ChangeFNFNumRspMsg", NO_DATA_MODIFIED, "The number is not in the FNF group.");
            }
            return Reply("ChangeFNFNumRspMsg", "");
        }

        private static string ChangePaymentRelation(XElement request)
        {
            var payer = long.TryParse(Value(request, "acctId"), out long acctId) ? Store.Subscribers.Values.FirstOrDefault(s => s.AcctId == acctId) : null;
            var junior = Store.FindSubscriber(Value(request, "ServiceNo"));
            if (payer == null || junior == null)
            {
                return Reply("ChangePaymentRelationRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            bool create = Value(Child(request, "PaymentRelation"), "ActionType") == "0";
            if (create && !payer.PaidServiceNumbers.Add(junior.ServiceNumber))
            {
                return Reply("ChangePaymentRelationRspMsg", RELATIONSHIP_ALREADY_SET, "The payment relation is already set.");
            }
            if (!create && !payer.PaidServiceNumbers.Remove(junior.ServiceNumber))
            {
                return Reply("ChangePaymentRelationRspMsg", INVALID_PAYMENT_RELATION, "The payment relation does not exist.");
            }
            return Reply("ChangePaymentRelationRspMsg", "");
        }

        // Shared benefits (BC services): the free units of one type a subscriber shares with another

        private static string ChangeSharedBenefits(XElement request)
        {
            var body = Child(request, "ChangeRscRelationRequest");
            var owner = Store.FindSubscriber(Value(Child(body, "SubAccessCode"), "PrimaryIdentity"));
            var relation = Child(body, "RscRelation");
            var add = Child(relation, "AddRelation");
            var operation = add ?? Child(relation, "DelRelation");
            var destination = Store.FindSubscriber(Value(Child(operation, "RelationDestIdentify"), "PrimaryIdentity"));
            if (owner == null || destination == null)
            {
                return BcReply("ChangeRscRelationResultMsg", SUBSCRIBER_DOES_NOT_EXIST_CODE, "The subscriber does not exist.");
            }
            string share = destination.ServiceNumber + "|" + Value(operation, "FreeUnitType");
            if (add != null && !owner.SharedBenefits.Add(share))
            {
                return BcReply("ChangeRscRelationResultMsg", int.Parse(RELATIONSHIP_ALREADY_SET), "The sharing relation is already set.");
            }
            if (add == null && !owner.SharedBenefits.Remove(share))
            {
                return BcReply("ChangeRscRelationResultMsg", RELATION_DOES_NOT_EXIST_CODE, "The sharing relation does not exist.");
            }
            return BcReply("ChangeRscRelationResultMsg", 0, "Operation successfully.");
        }

        private static string BcReply(string root, int code, string message)
        {
            return "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"><soapenv:Body>" +
                   $"<bcs:{root} xmlns:bcs=\"http://www.huawei.com/bme/cbsinterface/bcservices\" xmlns:cbs=\"http://www.huawei.com/bme/cbsinterface/cbscommon\">" +
                   $"<ResultHeader><cbs:Version>1</cbs:Version><cbs:ResultCode>{code}</cbs:ResultCode><cbs:ResultDesc>{SecurityElement.Escape(message)}</cbs:ResultDesc></ResultHeader></bcs:{root}></soapenv:Body></soapenv:Envelope>";
        }

        // Call screening: the subscriber's incoming black lists, by list name

        private static string ManageCallScreen(XElement request)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply("ManageCallScreenRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            foreach (var info in request.Elements().Where(e => e.Name.LocalName == "CallScreenInfo"))
            {
                string name = Value(info, "CallScreenListName");
                string action = Child(info, "ActionType")?.Value.Trim();
                subscriber.CallScreenLists.TryGetValue(name, out var list);
                if (action == "0")
                {
                    if (list != null)
                    {
                        return Reply("ManageCallScreenRspMsg", BLACKLIST_NAME_EXISTS, "The black list name already exists.");
                    }
                    var numbers = info.Elements().Where(e => e.Name.LocalName == "CallScreenNumberInfo")
                        .Select(n => (Value(n, "CountryCode") ?? "") + (Value(n, "ScreenNumber") ?? "")).ToList();
                    if (numbers.Any(n => subscriber.CallScreenLists.Values.Any(l => l.Numbers.Contains(n))))
                    {
                        return Reply("ManageCallScreenRspMsg", NUMBER_IN_BLACKLIST, "The number already exists in a black list.");
                    }
                    subscriber.CallScreenLists[name] = new HuaweiCallScreenList
                    {
                        Numbers = numbers,
                        TimeSegments = info.Elements().Count(e => e.Name.LocalName == "CallScreenTimeSegInfo"),
                        WeekDays = info.Descendants().Where(e => e.Name.LocalName == "CallScreenEnumWeekDay").Select(e => e.Value).ToList()
                    };
                    continue;
                }
                if (list == null)
                {
                    return Reply("ManageCallScreenRspMsg", NO_DATA_MODIFIED, "The black list does not exist.");
                }
                if (action == "1")
                {
                    subscriber.CallScreenLists.Remove(name);
                }
                else
                {
                    list.Active = action == "3";
                }
            }
            return Reply("ManageCallScreenRspMsg", "");
        }

        private static string ChangeSim(XElement request)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply("ChangeSubSIMRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            if (Value(request, "OldICCID") != subscriber.ICCID)
            {
                return Reply("ChangeSubSIMRspMsg", STATUS_IN_CORRECT, "The old SIM card does not belong to the subscriber.");
            }
            string newIccid = Value(request, "NewICCID");
            if (Store.Subscribers.Values.Any(s => s.ICCID == newIccid))
            {
                return Reply("ChangeSubSIMRspMsg", RESOURCE_SOLD, "The SIM card is already in use.");
            }
            subscriber.ICCID = newIccid;
            var order = Store.AddOrder(null, subscriber.ServiceNumber, "ChangeSIM");
            return Reply("ChangeSubSIMRspMsg", E("OrderId", order.OrderId));
        }

        // Inventory: numbers and SIM cards a test puts in stock (Store.Numbers, Store.Sims)

        private static string QueryAvailableNumbers(XElement request)
        {
            string pattern = "^" + System.Text.RegularExpressions.Regex.Escape(Value(request, "Pattern") ?? "%").Replace("%", ".*") + "$";
            string level = Value(request, "NumberLevel");
            int count = int.Parse(Value(request, "ResCnt") ?? "1");
            var numbers = Store.Numbers.Values
                .Where(n => !n.Picked && Store.FindSubscriber(n.ServiceNumber) == null && System.Text.RegularExpressions.Regex.IsMatch(n.ServiceNumber, pattern) && (level == null || n.Level.ToString() == level))
                .OrderBy(n => n.ServiceNumber).Take(count);
            return Reply("QueryAvailableNumberRspMsg", string.Concat(numbers.Select(n => E("AvailableNumberList", E("ServiceNumber", n.ServiceNumber) + E("Level", n.Level)))));
        }

        private static string QuerySimStatus(XElement request)
        {
            var sim = Store.Sims.GetValueOrDefault(Value(request, "ICCID") ?? "");
            var puk = request.Descendants().FirstOrDefault(e => e.Name.LocalName == "AdditionalProperty" && Value(e, "Code") == "PUK");
            bool exists = sim != null && (puk == null || Value(puk, "Value") == sim.PUK);
            var subscriber = exists ? Store.Subscribers.Values.FirstOrDefault(s => s.ICCID == sim.ICCID) : null;
            return Reply("QuerySIMStatusRspMsg", E("SIMExists", exists ? "true" : "false") + (exists
                ? E("SIMDetails", E("ICCID", sim.ICCID) + E("IMSI", sim.IMSI) + E("SIMStatus", subscriber == null ? sim.Status : 2) + E("ServiceNumber", subscriber?.ServiceNumber))
                : ""));
        }

        // eSIM profiles a test puts in stock (Store.Sims with IsEsim): each is picked once

        private static string PickEsim(XElement request)
        {
            var sim = Store.Sims.Values
                .Where(s => s.IsEsim && !s.Picked && !Store.Subscribers.Values.Any(u => u.ICCID == s.ICCID))
                .OrderBy(s => s.ICCID).FirstOrDefault();
            if (sim == null)
            {
                return Reply("PickESimResponse", NO_AVAILABLE_ESIM, "No eSIM is available.");
            }
            sim.Picked = true;
            return Reply("PickESimResponse", E("PickESimResponseBody", E("ICCID", sim.ICCID) + E("IMSI", sim.IMSI)));
        }

        private static string OperateMsisdn(XElement request)
        {
            string operType = Value(request, "OperType");
            string number = Value(request, "ResCode");
            var stock = Store.Numbers.GetValueOrDefault(number ?? "");
            bool pick = operType == "0";
            if (stock == null || (pick && (stock.Picked || Store.FindSubscriber(number) != null)))
            {
                return Reply("OperateMsisdnRspMsg", RESOURCE_SOLD, "The resource is sold or reserved.");
            }
            stock.Picked = pick;
            return Reply("OperateMsisdnRspMsg", E("Result", E("ResCode", number) + E("OperResult", "0")));
        }

        // Offerings: the primary offering and the supplementary offerings a subscriber holds

        private static string QueryPurchasedOfferings(XElement request, bool primary)
        {
            string response = primary ? "QueryPurchasedPrimaryOfferingRspMsg" : "QueryPurchasedSupplementaryOfferingRspMsg";
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply(response, SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            var offerings = subscriber.Offerings.Where(o => o.Primary == primary);
            return Reply(response, string.Concat(offerings.Select(o => E(primary ? "PrimaryOffering" : "SupplementaryOffering",
                E("OfferingId", E("OfferingId", o.OfferingId) + E("PurchaseSeq", o.PurchaseSeq)) + E("OfferingName", o.OfferingName) +
                E("EffectiveDate", o.EffectiveDate) + E("ExpireDate", o.ExpireDate) + (primary ? E("PaymentType", subscriber.PaymentType) : "")))));
        }

        private static string ChangePrimaryOffering(XElement request)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply("ChangePrimaryOfferingRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            var current = subscriber.Offerings.FirstOrDefault(o => o.Primary);
            var old = Child(request, "OldPrimaryOffering");
            if (current == null || Value(old, "OfferingId") != current.OfferingId || Value(old, "PurchaseSeq") != current.PurchaseSeq.ToString())
            {
                return Reply("ChangePrimaryOfferingRspMsg", NO_OFFERING_RELATION, "The old primary offering is not the subscriber's.");
            }
            subscriber.Offerings.Remove(current);
            string newOffering = Value(Child(request, "NewPrimaryOffering"), "OfferingId");
            subscriber.Offerings.Add(new HuaweiOffering { OfferingId = newOffering, Primary = true, PurchaseSeq = Store.NextId() });
            subscriber.PrimaryOfferingId = newOffering;
            return Reply("ChangePrimaryOfferingRspMsg", E("SubmitOrderResponse", E("OrderId", Store.AddOrder(null, subscriber.ServiceNumber, "ChangePrimaryOffering").OrderId)));
        }

        private static string ChangeSupplementaryOffering(XElement request)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply("ChangeSupplementaryOfferingRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            foreach (var add in request.Elements().Where(e => e.Name.LocalName == "AddOffering"))
            {
                string offeringId = Value(add, "OfferingId");
                if (subscriber.Offerings.Any(o => !o.Primary && o.OfferingId == offeringId))
                {
                    return Reply("ChangeSupplementaryOfferingRspMsg", ALREADY_SUBSCRIBED, "The offering is already subscribed.");
                }
                subscriber.Offerings.Add(new HuaweiOffering { OfferingId = offeringId, PurchaseSeq = Store.NextId() });
            }
            foreach (var delete in request.Elements().Where(e => e.Name.LocalName == "DeleteOffering"))
            {
                var held = subscriber.Offerings.FirstOrDefault(o => !o.Primary && o.OfferingId == Value(delete, "OfferingId"));
                if (held == null)
                {
                    return Reply("ChangeSupplementaryOfferingRspMsg", NOT_SUBSCRIBED_OFFERING, "The offering is not subscribed.");
                }
                subscriber.Offerings.Remove(held);
            }
            return Reply("ChangeSupplementaryOfferingRspMsg", E("SubmitOrderResponse", E("OrderId", Store.AddOrder(null, subscriber.ServiceNumber, "ChangeSupplementaryOffering").OrderId)));
        }

        private static string ChangePaymentType(XElement request)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply("ChangePaymentTypeRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            subscriber.PaymentType = request.Descendants().Any(e => e.Name.LocalName == "PostpaidAcct") ? "1" : "0";
            return Reply("ChangePaymentTypeRspMsg", E("OrderId", Store.AddOrder(null, subscriber.ServiceNumber, "ChangePaymentType").OrderId));
        }

        private static string ChangeCreditLimit(XElement request)
        {
            var subscriber = Store.FindSubscriber(Value(request, "ServiceNo"));
            if (subscriber == null)
            {
                return Reply("ChangeAccountCreditLimitRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            subscriber.CreditLimit = decimal.Parse(Value(request, "LimitValue"), System.Globalization.CultureInfo.InvariantCulture);
            return Reply("ChangeAccountCreditLimitRspMsg", "");
        }

        // Recharge: the main balance (in the BSS unit) and its log; vouchers a test seeds (Store.Vouchers, PIN → face value)

        private static string RechargeByCash(XElement request)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply("RechargeByCashRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            return Reply("RechargeByCashRspMsg", Recharge(subscriber, decimal.Parse(Value(request, "Amount"), System.Globalization.CultureInfo.InvariantCulture), "Cash"));
        }

        private static string RechargeByVoucher(XElement request)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply("RechargeByVoucherRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            var voucher = Store.Vouchers.GetValueOrDefault(Store.DecryptPin(Value(request, "RechargePIN")) ?? "");
            if (voucher == null)
            {
                return Reply("RechargeByVoucherRspMsg", INVALID_PIN, "The PIN is invalid.");
            }
            if (voucher.Used)
            {
                return Reply("RechargeByVoucherRspMsg", VOUCHER_USED, "The voucher has been used.");
            }
            voucher.Used = true;
            return Reply("RechargeByVoucherRspMsg", E("FaceValue", voucher.FaceValue) + Recharge(subscriber, voucher.FaceValue, "Voucher"));
        }

        private static string Recharge(HuaweiSubscriber subscriber, decimal amount, string type)
        {
            decimal old = subscriber.Balance;
            subscriber.Balance += amount;
            subscriber.RechargeLog.Add(new HuaweiRecharge { TradeTime = DateTime.UtcNow.ToString("yyyyMMddHHmmss"), Amount = amount, RechargeType = type, Channel = "APP" });
            return E("BalanceInfo", E("BalanceType", "C_MAIN_ACCOUNT") + E("OldBalanceAmt", old) + E("NewBalanceAmt", subscriber.Balance));
        }

        private static string QueryRechargeLog(XElement request)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply("QueryRechargeLogRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            var period = Child(request, "TimePeriod");
            string from = Value(period, "StartTime");
            string to = Value(period, "EndTime");
            var paging = Child(request, "PagingInfo");
            var entries = subscriber.RechargeLog
                .Where(r => string.CompareOrdinal(r.TradeTime, from) >= 0 && string.CompareOrdinal(r.TradeTime, to) <= 0)
                .Skip(int.Parse(Value(paging, "BeginRowNum") ?? "0")).Take(int.Parse(Value(paging, "FetchRowNum") ?? "100"));
            return Reply("QueryRechargeLogRspMsg", string.Concat(entries.Select(r => E("RechargeLog",
                E("TradeTime", r.TradeTime) + E("Amount", r.Amount) + E("RechargeType", r.RechargeType) + E("Channel", r.Channel)))));
        }

        // Accounts: balance, credit, free units (Subscriber.FreeUnits, type → amount), unbilled usage

        private static string QueryBalance(XElement request)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply("QueryBalanceAndFreeUnitRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            var primary = subscriber.Offerings.FirstOrDefault(o => o.Primary);
            string credit = subscriber.CreditLimit > 0
                ? E("AcctCreditAmt", E("CreditLimitType", "1") + E("CreditLimitAmt", (long)subscriber.CreditLimit) + E("TotalRemainCreditAmount", (long)(subscriber.CreditLimit - subscriber.Unbilled)) + E("TotalUsageAmount", (long)subscriber.Unbilled))
                : "";
            string units = string.Concat(subscriber.FreeUnits.Select(u => E("FreeUnits",
                E("TypeId", u.Key) + E("TypeName", u.Key) + E("TotalInitialAmount", (long)u.Value) + E("TotalUnusedAmount", (long)u.Value) +
                E("Detail", E("InitialAmount", (long)u.Value) + E("CurrentAmount", (long)u.Value) + E("EffectiveTime", primary?.EffectiveDate ?? "") + E("ExpireTime", primary?.ExpireDate ?? "20370101000000") +
                    (primary == null ? "" : E("Origin", E("OfferingId", E("OfferingId", primary.OfferingId) + E("PurchaseSeq", primary.PurchaseSeq))))))));
            return Reply("QueryBalanceAndFreeUnitRspMsg", E("Account", E("AcctId", subscriber.AcctId) + E("TotalBalance", (long)subscriber.Balance) + credit) + units);
        }

        private static string QueryUnbilled(XElement request)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply("QueryUnbilledAmountRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            return Reply("QueryUnbilledAmountRspMsg", subscriber.Unbilled == 0 ? "" : E("UnbilledAmount", E("UnbilledInfo", E("UsageCharge", E("ChargeAmt", subscriber.Unbilled)))));
        }

        private static string QueryAccount(XElement request)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply("QueryAcctInfoRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            return Reply("QueryAcctInfoRspMsg", E("Account", E("AcctId", subscriber.AcctId) + E("AcctCode", subscriber.AcctId) + E("PaymentType", subscriber.PaymentType) +
                E("BillCycleType", "28") + E("Status", "1") + E("CreditLimit", (long)subscriber.CreditLimit)));
        }

        // Utility: one-off fees of an order, from the offering prices and number fees a test sets (Store.OfferingPrices, HuaweiNumber.Fee)

        private static string CalculateOneOffFee(XElement request)
        {
            var fees = new List<(string Code, decimal Amount)>();
            foreach (string name in new[] { "PrimaryOfferingId", "SuppOfferingId" })
            {
                string offeringId = Value(Child(request, name), "OfferingId");
                if (offeringId != null && Store.OfferingPrices.TryGetValue(offeringId, out decimal price))
                {
                    fees.Add(("C_ONEOFF_OFFER", price));
                }
            }
            var number = Store.Numbers.GetValueOrDefault(Value(request, "ServiceNum") ?? "");
            if (number != null && number.Fee > 0)
            {
                fees.Add(("C_MSISND_PREMIUM_FEE", number.Fee));
            }
            return Reply("CalOneOffFeeRspMsg", E("OneOffFeeList", string.Concat(fees.Select(f => E("OneOffFee",
                E("FeeItemCode", f.Code) + E("OriginalAmt", f.Amount) + E("TaxInfo", E("Amount", f.Amount * 0.15m) + E("TaxRate", 0.15m)))))));
        }

        // Billing: invoices, call records and bill files a test puts on a subscriber

        private static string QueryInvoices(XElement request)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply("QueryInvoiceRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            return Reply("QueryInvoiceRspMsg", string.Concat(subscriber.Invoices.Select(i => E("InvoiceInfo",
                E("InvoiceNo", i.InvoiceNo) + E("BillCycleId", i.BillCycleId) + E("InvoiceAmount", (long)i.InvoiceAmount) + E("OpenAmount", (long)i.OpenAmount) +
                E("InvoiceDate", i.InvoiceDate) + E("DueDate", i.DueDate) + E("SettleDate", i.SettleDate) + E("Status", i.OpenAmount > 0 ? "O" : "C")))));
        }

        private static string QueryCdrs(XElement request)
        {
            var subscriber = Store.FindSubscriber(AccessNumber(request));
            if (subscriber == null)
            {
                return Reply("QueryCDRRspMsg", SUBSCRIBER_DOES_NOT_EXIST, "The subscriber does not exist.");
            }
            var period = Child(request, "TimePeriod");
            string from = Value(period, "StartTime") ?? "";
            string to = Value(period, "EndTime") ?? "99999999999999";
            string cycle = Value(request, "BillCycleId");
            var records = subscriber.Cdrs.Where(c => cycle != null ? c.BillCycleId == cycle : string.CompareOrdinal(c.StartTime, from) >= 0 && string.CompareOrdinal(c.StartTime, to) <= 0);
            return Reply("QueryCDRRspMsg", string.Concat(records.Select(c => E("CDRInfo",
                E("ServiceType", c.ServiceType) + E("OtherServiceNum", c.OtherServiceNum) + E("StartTime", c.StartTime) +
                E("TotalChargeAmount", E("Amount", (long)c.Charge)) + E("VolumeInfo", E("ActualVolume", c.Volume) + E("MeasureUnit", c.MeasureUnit))))));
        }

        private static string QueryBillFile(XElement request)
        {
            string accountId = Value(request, "AccountId");
            string cycle = Value(request, "BillCycleId");
            var subscriber = Store.Subscribers.Values.FirstOrDefault(s => s.AcctId.ToString() == accountId);
            if (subscriber == null)
            {
                return Reply("QueryHistoryBillFileRspMsg", ACCOUNT_IS_NOT_BELONGS_TO_CUSTOMER, "The account does not exist.");
            }
            var invoice = subscriber.Invoices.FirstOrDefault(i => i.BillCycleId == cycle && i.FileName != null);
            return Reply("QueryHistoryBillFileRspMsg", invoice == null ? "" : E("HistoryBillFileList",
                E("BillCycleId", invoice.BillCycleId) + E("OsmsFileName", invoice.FileName) + E("OsmsFilePath", BillsUrl + invoice.FileName)));
        }

        // Accounts receivable (CBS style: ResultHeader, result code 0): adjustments, payments, balance and benefit transfers

        private static string Adjust(XElement request)
        {
            var subscriber = Store.FindSubscriber(Value(Child(request, "AdjustmentRequest"), "PrimaryIdentity"));
            if (subscriber == null)
            {
                return ArReply("AdjustmentResultMsg", SUBSCRIBER_DOES_NOT_EXIST_CODE, "The subscriber does not exist.");
            }
            var freeUnit = request.Descendants().FirstOrDefault(e => e.Name.LocalName == "FreeUnitAdjustmentInfo");
            var balance = request.Descendants().FirstOrDefault(e => e.Name.LocalName == "AdjustmentInfo");
            var info = freeUnit ?? balance;
            decimal amount = decimal.Parse(Value(info, "AdjustmentAmt"), System.Globalization.CultureInfo.InvariantCulture);
            amount = Value(info, "AdjustmentType") == "2" ? -amount : amount;
            string type = freeUnit != null ? Value(freeUnit, "FreeUnitType") : Value(balance, "BalanceType") ?? "C_MAIN_ACCOUNT";
            decimal old;
            if (freeUnit != null)
            {
                old = subscriber.FreeUnits.GetValueOrDefault(type);
                subscriber.FreeUnits[type] = old + amount;
            }
            else
            {
                old = subscriber.Balance;
                subscriber.Balance += amount;
            }
            return ArReply("AdjustmentResultMsg", 0, "Operation successfully.", E("AdjustmentResult", E("AdjustmentInfo",
                E("BalanceType", type) + E("OldBalanceAmt", (long)old) + E("NewBalanceAmt", (long)(old + amount)))));
        }

        private static string Pay(XElement request)
        {
            string accountKey = Value(request, "AccountKey");
            var subscriber = Store.Subscribers.Values.FirstOrDefault(s => s.AcctId.ToString() == accountKey);
            if (subscriber == null)
            {
                return ArReply("PaymentResultMsg", ACCOUNT_DOES_NOT_EXIST_CODE, "The account does not exist.");
            }
            decimal amount = decimal.Parse(Value(request, "Amount"), System.Globalization.CultureInfo.InvariantCulture);
            subscriber.Balance += amount;
            return ArReply("PaymentResultMsg", 0, "Operation successfully.", E("PaymentResult",
                E("PaymentSerialNo", Store.NextId()) + E("Amount", (long)amount) + E("NewBalanceAmt", (long)subscriber.Balance)));
        }

        private static string Transfer(XElement request)
        {
            var body = Child(request, "TransferBalanceRequest");
            var transferor = Store.FindSubscriber(Value(Child(body, "TransferorAcct") ?? Child(body, "TransferorObj"), "PrimaryIdentity"));
            var transferee = Store.FindSubscriber(Value(Child(body, "TransfereeAcct") ?? Child(body, "TransfereeObj"), "PrimaryIdentity"));
            if (transferor == null || transferee == null)
            {
                return ArReply("TransferBalanceResultMsg", SUBSCRIBER_DOES_NOT_EXIST_CODE, "The subscriber does not exist.");
            }
            var freeUnit = Child(body, "FreeUnitTransferorInfo");
            if (freeUnit != null)
            {
                string type = Value(freeUnit, "FreeUnitType");
                decimal units = decimal.Parse(Value(freeUnit, "TransferAmt"), System.Globalization.CultureInfo.InvariantCulture);
                if (transferor.FreeUnits.GetValueOrDefault(type) < units)
                {
                    return ArReply("TransferBalanceResultMsg", 20000002, "Parameter value range verification error: Insufficient transferable balance of the transferor.");
                }
                transferor.FreeUnits[type] -= units;
                transferee.FreeUnits[type] = transferee.FreeUnits.GetValueOrDefault(type) + units;
            }
            else
            {
                decimal amount = decimal.Parse(Value(body, "TransferAmount"), System.Globalization.CultureInfo.InvariantCulture);
                if (transferor.Balance < amount)
                {
                    return ArReply("TransferBalanceResultMsg", 20000002, "Parameter value range verification error: Insufficient transferable balance of the transferor.");
                }
                transferor.Balance -= amount;
                transferee.Balance += amount;
            }
            return ArReply("TransferBalanceResultMsg", 0, "Operation successfully.", E("TransferBalanceResult",
                E("TransferorBalance", (long)transferor.Balance) + E("TransfereeBalance", (long)transferee.Balance)));
        }

        private static string ArReply(string root, int code, string message, string body = "")
        {
            return "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"><soapenv:Body>" +
                   $"<ars:{root} xmlns:ars=\"http://www.huawei.com/bme/cbsinterface/arservices\" xmlns:cbs=\"http://www.huawei.com/bme/cbsinterface/cbscommon\">" +
                   $"<ResultHeader><cbs:Version>1</cbs:Version><cbs:ResultCode>{code}</cbs:ResultCode><cbs:ResultDesc>{SecurityElement.Escape(message)}</cbs:ResultDesc></ResultHeader>{body}</ars:{root}></soapenv:Body></soapenv:Envelope>";
        }

        // Orders

        private static string CreateSaleOrder(XElement request)
        {
            var order = Child(request, "Order");
            string externalOrderId = Value(order, "ExternalOrderId");
            if (!string.IsNullOrEmpty(externalOrderId) && Store.Orders.Values.Any(o => o.ExternalOrderId == externalOrderId))
            {
                return Reply("CreateSaleOrderRspMsg", ORDER_ID_ALREADY_EXISTS, "The external order ID already exists.");
            }
            var item = Child(Child(Child(request, "OrderItem"), "Subscriber"), "Subscriber");
            string serviceNumber = Value(item, "ServiceNum") ?? Value(order, "ServiceNumber");
            string iccid = Value(item, "ICCID");
            if (Store.FindSubscriber(serviceNumber) != null || Store.Subscribers.Values.Any(s => !string.IsNullOrEmpty(iccid) && s.ICCID == iccid))
            {
                return Reply("CreateSaleOrderRspMsg", RESOURCE_SOLD, "The number or SIM card is already in use.");
            }

            HuaweiCustomer customer;
            string existingCustId = Value(order, "ExistingCustId");
            if (!string.IsNullOrEmpty(existingCustId))
            {
                customer = Store.Customers.GetValueOrDefault(long.Parse(existingCustId));
                if (customer == null)
                {
                    return Reply("CreateSaleOrderRspMsg", CUSTOMER_DOES_NOT_EXIST, "The customer does not exist.");
                }
            }
            else
            {
                var requestCustomer = Child(request, "Customer");
                customer = Store.AddCustomer(new HuaweiCustomer
                {
                    FirstName = Value(Child(requestCustomer, "Name"), "FirstName"),
                    MiddleName = Value(Child(requestCustomer, "Name"), "MiddleName"),
                    LastName = Value(Child(requestCustomer, "Name"), "LastName"),
                    Nationality = Value(requestCustomer, "Nationality"),
                    IdType = Value(Child(requestCustomer, "Certificate"), "IdType"),
                    IdNum = Value(Child(requestCustomer, "Certificate"), "IdNum")
                });
            }

            var account = Child(Child(request, "OrderItem"), "Subscriber")?.Elements().FirstOrDefault(e => e.Name.LocalName == "Account");
            string existingAcctId = Value(account, "ExistingAcctId");
            long acctId = string.IsNullOrEmpty(existingAcctId) ? Store.NextId() : long.Parse(existingAcctId);
            var primary = Child(Child(Child(Child(request, "OrderItem"), "Subscriber"), "PrimaryOffering"), "OfferingId");
            var subscriber = Store.AddSubscriber(new HuaweiSubscriber
            {
                ServiceNumber = serviceNumber,
                ICCID = iccid,
                CustId = customer.CustId,
                AcctId = acctId,
                Language = Value(item, "Language"),
                WrittenLanguage = Value(item, "WrittenLanguage"),
                PaymentType = Value(Child(account, "NewAccount"), "PaymentType") ?? "0",
                PrimaryOfferingId = Value(primary, "OfferingId")
            });
            subscriber.Offerings.Add(new HuaweiOffering { OfferingId = subscriber.PrimaryOfferingId, Primary = true, PurchaseSeq = Store.NextId() });
            var created = Store.AddOrder(externalOrderId, serviceNumber, "CreateSaleOrder");
            return Reply("CreateSaleOrderRspMsg", E("OrderId", created.OrderId) + E("CustId", customer.CustId) + E("AcctId", subscriber.AcctId) + E("SubId", subscriber.SubId));
        }

        private static string RetrieveOrder(XElement request)
        {
            string orderId = Value(request, "OrderId");
            var orders = Store.Orders.Values.Where(o => o.OrderId == orderId || o.ExternalOrderId == orderId).ToList();
            return Reply("RetrieveOrderRspMsg", string.Concat(orders.Select(o => E("RetrieveOrderList",
                E("OrderId", o.OrderId) + E("ExternalOrderId", o.ExternalOrderId) + E("OrderStatus", o.Status) +
                E("ServiceNumber", o.ServiceNumber) + E("OrderType", o.OrderType)))));
        }

        // XML helpers

        private static string AccessNumber(XElement request)
        {
            return Value(Child(request, "AccessInfo"), "ObjectId");
        }

        private static XElement Child(XElement element, string name)
        {
            return element?.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }

        private static string Value(XElement element, string name)
        {
            var found = element?.Descendants().FirstOrDefault(e => e.Name.LocalName == name && !e.HasElements);
            return found == null ? null : found.Value.Trim();
        }

        private static string E(string name, object value)
        {
            if (value == null)
            {
                return "";
            }
            string text = value as string ?? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            return value is string s && s.StartsWith("<") ? $"<{name}>{s}</{name}>" : $"<{name}>{SecurityElement.Escape(text)}</{name}>";
        }

        private static string Reply(string root, string body)
        {
            return Reply(root, SUCCESS, "success", body);
        }

        private static string Reply(string root, string code, string message, string body = "")
        {
            return "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"><soapenv:Body>" +
                   $"<rsp:{root} xmlns:rsp=\"http://www.huawei.com/bss/soaif/interface/\" xmlns:com=\"http://www.huawei.com/bss/soaif/interface/common/\">" +
                   $"<com:RspHeader><com:Version>1</com:Version><com:ReturnCode>{code}</com:ReturnCode><com:ReturnMsg>{SecurityElement.Escape(message)}</com:ReturnMsg>" +
                   $"<com:RspTime>{DateTime.Now:yyyyMMddHHmmss}</com:RspTime></com:RspHeader>{body}</rsp:{root}></soapenv:Body></soapenv:Envelope>";
        }
    }

    public class HuaweiStore
    {
        private long _lastId = 100000;

        public ConcurrentDictionary<long, HuaweiCustomer> Customers { get; } = new ConcurrentDictionary<long, HuaweiCustomer>();
        public ConcurrentDictionary<long, HuaweiSubscriber> Subscribers { get; } = new ConcurrentDictionary<long, HuaweiSubscriber>();
        public ConcurrentDictionary<string, HuaweiOrder> Orders { get; } = new ConcurrentDictionary<string, HuaweiOrder>();
        public ConcurrentDictionary<string, HuaweiNumber> Numbers { get; } = new ConcurrentDictionary<string, HuaweiNumber>();
        public ConcurrentDictionary<string, HuaweiSim> Sims { get; } = new ConcurrentDictionary<string, HuaweiSim>();
        public ConcurrentDictionary<string, HuaweiVoucher> Vouchers { get; } = new ConcurrentDictionary<string, HuaweiVoucher>();
        public ConcurrentDictionary<string, decimal> OfferingPrices { get; } = new ConcurrentDictionary<string, decimal>();

        // The AES-GCM key the back end encrypts voucher PINs with (Huawei:EncryptionKey); a test sets it.
        public string PinKey { get; set; }

        public string DecryptPin(string encrypted)
        {
            try
            {
                byte[] data = Convert.FromBase64String(encrypted);
                byte[] iv = data.Take(12).ToArray();
                byte[] tag = data.Skip(data.Length - 16).ToArray();
                byte[] cipher = data.Skip(12).Take(data.Length - 28).ToArray();
                byte[] plain = new byte[cipher.Length];
                using var aes = new System.Security.Cryptography.AesGcm(System.Text.Encoding.UTF8.GetBytes(PinKey ?? ""), 16);
                aes.Decrypt(iv, cipher, tag, plain);
                return System.Text.Encoding.UTF8.GetString(plain);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public long NextId()
        {
            return Interlocked.Increment(ref _lastId);
        }

        public HuaweiCustomer AddCustomer(HuaweiCustomer customer)
        {
            customer.CustId = customer.CustId == 0 ? NextId() : customer.CustId;
            Customers[customer.CustId] = customer;
            return customer;
        }

        public HuaweiSubscriber AddSubscriber(HuaweiSubscriber subscriber)
        {
            subscriber.SubId = subscriber.SubId == 0 ? NextId() : subscriber.SubId;
            subscriber.AcctId = subscriber.AcctId == 0 ? NextId() : subscriber.AcctId;
            Subscribers[subscriber.SubId] = subscriber;
            return subscriber;
        }

        public HuaweiOrder AddOrder(string externalOrderId, string serviceNumber, string orderType)
        {
            var order = new HuaweiOrder { OrderId = NextId().ToString(), ExternalOrderId = externalOrderId, ServiceNumber = serviceNumber, OrderType = orderType };
            Orders[order.OrderId] = order;
            return order;
        }

        public HuaweiSubscriber FindSubscriber(string serviceNumber)
        {
            return string.IsNullOrEmpty(serviceNumber) ? null : Subscribers.Values.FirstOrDefault(s => s.ServiceNumber == serviceNumber);
        }
    }

    public class HuaweiCustomer
    {
        public long CustId { get; set; }
        public string Status { get; set; } = "2";
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Nationality { get; set; }
        public string IdType { get; set; }
        public string IdNum { get; set; }
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    public class HuaweiSubscriber
    {
        public long SubId { get; set; }
        public string ServiceNumber { get; set; }
        public string ICCID { get; set; }
        public string IMSI { get; set; }
        public string Status { get; set; } = "2";
        public long AcctId { get; set; }
        public long CustId { get; set; }
        public string PaymentType { get; set; } = "0";
        public string Language { get; set; }
        public string WrittenLanguage { get; set; }
        public string IMEI { get; set; }
        public string PrimaryOfferingId { get; set; }
        public string MnpOrderStatus { get; set; }
        public decimal CreditLimit { get; set; }
        public List<HuaweiOffering> Offerings { get; } = new List<HuaweiOffering>();
        public decimal Balance { get; set; }
        public decimal Unbilled { get; set; }
        public List<HuaweiInvoice> Invoices { get; } = new List<HuaweiInvoice>();
        public List<HuaweiCdr> Cdrs { get; } = new List<HuaweiCdr>();
        public Dictionary<string, decimal> FreeUnits { get; } = new Dictionary<string, decimal>();
        public List<HuaweiRecharge> RechargeLog { get; } = new List<HuaweiRecharge>();
        public Dictionary<string, HashSet<string>> FnfGroups { get; } = new Dictionary<string, HashSet<string>>();
        public HashSet<string> PaidServiceNumbers { get; } = new HashSet<string>();
        public HashSet<string> SharedBenefits { get; } = new HashSet<string>();
        public Dictionary<string, HuaweiCallScreenList> CallScreenLists { get; } = new Dictionary<string, HuaweiCallScreenList>();
    }

    public class HuaweiRecharge
    {
        public string TradeTime { get; set; }
        public decimal Amount { get; set; }
        public string RechargeType { get; set; }
        public string Channel { get; set; }
    }

    public class HuaweiInvoice
    {
        public string InvoiceNo { get; set; }
        public string BillCycleId { get; set; }
        public decimal InvoiceAmount { get; set; }
        public decimal OpenAmount { get; set; }
        public string InvoiceDate { get; set; }
        public string DueDate { get; set; }
        public string SettleDate { get; set; }
        public string FileName { get; set; }
    }

    public class HuaweiCdr
    {
        public string BillCycleId { get; set; }
        public string ServiceType { get; set; }
        public string OtherServiceNum { get; set; }
        public string StartTime { get; set; }
        public decimal Charge { get; set; }
        public long Volume { get; set; }
        public int MeasureUnit { get; set; }
    }

    public class HuaweiVoucher
    {
        public decimal FaceValue { get; set; }
        public bool Used { get; set; }
    }

    public class HuaweiOffering
    {
        public string OfferingId { get; set; }
        public string OfferingName { get; set; }
        public bool Primary { get; set; }
        public long PurchaseSeq { get; set; }
        public string EffectiveDate { get; set; } = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
        public string ExpireDate { get; set; } = "20370101000000";
    }

    public class HuaweiOrder
    {
        public string OrderId { get; set; }
        public string ExternalOrderId { get; set; }
        public string ServiceNumber { get; set; }
        public string OrderType { get; set; }
        public string Status { get; set; } = "Completed";
    }

    public class HuaweiNumber
    {
        public string ServiceNumber { get; set; }
        public int Level { get; set; }
        public bool Picked { get; set; }
        public decimal Fee { get; set; }
    }

    public class HuaweiSim
    {
        public string ICCID { get; set; }
        public string IMSI { get; set; }
        public string PUK { get; set; }
        public int Status { get; set; } = 1;
        public bool IsEsim { get; set; }
        public bool Picked { get; set; }
    }

    public class HuaweiCallScreenList
    {
        public List<string> Numbers { get; set; } = new List<string>();
        public int TimeSegments { get; set; }
        public List<string> WeekDays { get; set; } = new List<string>();
        public bool Active { get; set; } = true;
    }

    public class HuaweiTroubleTicket
    {
        public string SerialNumber { get; set; }
        public string ServiceNumber { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Status { get; set; } = "Open";
        public DateTime AcceptTime { get; set; }
    }
}
