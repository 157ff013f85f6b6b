/*
 * Builds HyperPay request URLs and key=value parameter strings from HyperPayConfig settings and
 * payment entities, and sends HTTP requests with a bearer token, deserializing the JSON reply into
 * a caller-chosen type. The Construct*Url methods append a path to HyperPayConfig.BaseUrl. The
 * Construct*Params methods produce text usable as a form body or URL query. Entity id choice,
 * amount formatting and billing-address defaults are shared helpers used by several of the
 * parameter builders. Both send methods write trace logs, but only PostRequest records the
 * exchange through the outgoing log entry service.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.Database;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Net;
using System.Text;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Uses _logger and _appSettings inherited from BaseService; every URL and parameter method
    /// reads HyperPayConfig from those settings at call time.
    /// </summary>
    public class BaseHyperPayService : BaseService
    {
        private const string CHECKOUT_URL = "/checkouts";
        private const string PAYMENTS_URL = "/payments/";

        /// <summary>
        /// HyperPay result codes in dotted form, kept as public constants so any caller can compare
        /// response codes against them.
        /// </summary>
        public const string INSUFFICIENT_FUNDS = "800.100.203";
        public const string EXCEEDED_MAX_NO_TRANSACTIONS = "800.120.101";
        public const string TRANSACTION_NOT_FOUND = "700.400.580";
        public const string BIN_BLACKLISTED = "800.300.401";
        public const string INVALID_BRAND = "600.200.500";

        /// <summary>
        /// Resolved once in the constructor; PostRequest adds one entry for each POST that returns
        /// a response.
        /// </summary>
        protected readonly IoutgoingLogEntryService _outgoingLogEntryService;

        public BaseHyperPayService(IServiceProvider serviceProvider, IMemoryCache memoryCache)
            : base(serviceProvider, memoryCache)
        {
            _outgoingLogEntryService = serviceProvider.GetOutgoingLogEntryService();
        }

        public P PostRequest<P>(string url, string body) where P : class
        {
            _logger.LogTrace("HyperPay Post Request params: {data}", body);
            _logger.LogTrace("HyperPay Post Request url: {url}", url);
            P response = null;

            // Encoding.ASCII turns any non-ASCII character in the body into '?', so the body
            // should hold ASCII text only.
            byte[] data = Encoding.ASCII.GetBytes(body);
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.Headers["Authorization"] = $"Bearer {_appSettings.HyperPayConfig.BearerToken}";
            request.ContentType = "application/x-www-form-urlencoded";
            // The request stream must be written and closed before GetResponse, which is what
            // sends the body.
            var stream = request.GetRequestStream();
            stream.Write(data, 0, data.Length);
            stream.Close();

            string responseTxt = null;
            // For non-success HTTP statuses HttpWebRequest.GetResponse throws a WebException, so
            // neither deserialization nor the outgoing log entry happens and the exception reaches
            // the caller.
            using (var httpResponse = (HttpWebResponse)request.GetResponse())
            {
                var responseStream = httpResponse.GetResponseStream();
                var reader = new System.IO.StreamReader(responseStream);
                responseTxt = reader.ReadToEnd();
                // The raw text is kept in responseTxt so the log entry stores exactly what
                // HyperPay returned, not the re-serialized object.
                response = JsonConvert.DeserializeObject<P>(responseTxt);
                reader.Close();
                responseStream.Close();
            }
            _outgoingLogEntryService.Add(new OutgoingLogEntry()
            {
                RequestUrl = url,
                Request = body,
                ThirdParty = "HyperPay",
                Response = responseTxt
            });

            _logger.LogTrace("HyperPay Post response: {response}", JsonConvert.SerializeObject(response));

            return response;
        }

        /// <summary>
        /// Same bearer header as PostRequest but no body, and no outgoing log entry is written for
        /// GET calls.
        /// </summary>
        public P GetRequest<P>(string url) where P : class
        {
            _logger.LogTrace("HyperPay Get Request url: {url}", url);

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.Headers["Authorization"] = $"Bearer {_appSettings.HyperPayConfig.BearerToken}";
            P response = null;

            using (var httpResponse = (HttpWebResponse)request.GetResponse())
            {
                var responseStream = httpResponse.GetResponseStream();
                var reader = new System.IO.StreamReader(responseStream);
                response = JsonConvert.DeserializeObject<P>(reader.ReadToEnd());
                reader.Close();
                responseStream.Close();
            }

            _logger.LogTrace("HyperPay Get response: {response}", JsonConvert.SerializeObject(response));

            return response;
        }


        public string ConstructCheckoutUrl()
        {
            return $"{_appSettings.HyperPayConfig.BaseUrl}{CHECKOUT_URL}";
        }

        /// <summary>
        /// body is appended verbatim after '?', so it must already be query text such as the output
        /// of ConstructEntityIdParams.
        /// </summary>
        public string ConstructGetStatusUrl(string id, string body)
        {
            return $"{_appSettings.HyperPayConfig.BaseUrl}/checkouts/{id}/payment?{body}";
        }

        public string ConstructPaymentDetailsByMerchantRefUrl(string body)
        {
            return $"{_appSettings.HyperPayConfig.BaseUrl}/query?{body}";
        }

        public string ConstructRefundUrl(string paymentId)
        {
            return $"{_appSettings.HyperPayConfig.BaseUrl}{PAYMENTS_URL}{paymentId}";
        }

        public string ConstructRecurringPaymentUrl(string registrationId)
        {
            return $"{_appSettings.HyperPayConfig.BaseUrl}/registrations/{registrationId}/payments";
        }

        /// <summary>
        /// ApplePay uses ApplePayEntityId; every other entity type, Web included, uses the general
        /// EntityId.
        /// </summary>
        public string ConstructEntityIdParams(HyperPayEntityType entityType)
        {
            if (entityType == HyperPayEntityType.ApplePay)
            {
                return $"entityId={_appSettings.HyperPayConfig.ApplePayEntityId}";
            }
            else
            {
                return $"entityId={_appSettings.HyperPayConfig.EntityId}";
            }
        }


        /// <summary>
        /// Always uses RecurringEntityId, paymentType DB, mode REPEATED and source MIT. Web
        /// payments use type RECURRING and link to CardholderInitiatedTransactionID; other types
        /// use UNSCHEDULED and link to RegistrationId. Example: a Web payment with dueAmount 0.40
        /// yields amount=1.00 because of FormatAmount.
        /// </summary>
        public string ConstructRecurringPayParams(decimal dueAmount, RecurringPayment recurringPayment)
        {
            string amount = FormatAmount(dueAmount);
            string type = recurringPayment.EntityType == HyperPayEntityType.Web ? "&standingInstruction.type=RECURRING" : "&standingInstruction.type=UNSCHEDULED";
            string id = recurringPayment.EntityType == HyperPayEntityType.Web ? "&standingInstruction.initialTransactionId=" + recurringPayment.CardholderInitiatedTransactionID : "&standingInstruction.initialTransactionId=" + recurringPayment.RegistrationId;
            return $"entityId={_appSettings.HyperPayConfig.RecurringEntityId}&amount={amount}&currency={_appSettings.HyperPayConfig.Currency}&paymentType=DB&standingInstruction.mode=REPEATED" + type + id + "&standingInstruction.source=MIT";
        }

        public string ConstructCheckoutParams(CheckOutRequest checkOutRequest, bool initializeRecurringPayments = false)
        {
            string entityIdParams = ConstructEntityIdParams(checkOutRequest.EntityType);
            string installationIds = string.Empty;
            // This changes the caller's CheckOutRequest, so after the call its Email holds the
            // synthetic address built from ClientId.
            if (checkOutRequest.Email == "NOT SET")
            {
                checkOutRequest.Email = $"APP{checkOutRequest.ClientId}@mobile-operator.example";
            }

            string customerDetailsParams = $"&customer.email={checkOutRequest.Email}";
            // An empty name, or one IsArabicText flags, is replaced by the literal placeholder
            // FirstName (LastName for the surname below).
            string customerFirstNameParams = !string.IsNullOrEmpty(checkOutRequest.FirstName) && !checkOutRequest.FirstName.IsArabicText() && !string.IsNullOrEmpty(checkOutRequest.FirstName) ? "&customer.givenName=" + checkOutRequest.FirstName : "&customer.givenName=FirstName";
            string customerLastNameParams = !string.IsNullOrEmpty(checkOutRequest.LastName) && !checkOutRequest.LastName.IsArabicText() && !string.IsNullOrEmpty(checkOutRequest.LastName) ? "&customer.surname=" + checkOutRequest.LastName : "&customer.surname=LastName";
            string addressParams = ConstructAddress(checkOutRequest.ClientAddress);
            string amountPrams = FormatAmount(checkOutRequest.Amount);

            string initializeRecurringString = null;
            // Marks the checkout as the initial cardholder-initiated (CIT) transaction and asks
            // HyperPay to create a registration. The type uses the same Web/other split as
            // ConstructRecurringPayParams.
            if (initializeRecurringPayments)
            {
                string type = checkOutRequest.EntityType == HyperPayEntityType.Web ? "&standingInstruction.type=RECURRING" : "&standingInstruction.type=UNSCHEDULED";
                initializeRecurringString = "&standingInstruction.mode=INITIAL" + type + "&standingInstruction.source=CIT&createRegistration=true";
            }
            // installationIds is always empty here, so it adds nothing to the string.
            return $"{entityIdParams}&amount={amountPrams}&currency={_appSettings.HyperPayConfig.Currency}&paymentType=DB{installationIds}&merchantTransactionId={checkOutRequest.MerchantTransactionId}{customerFirstNameParams}{customerLastNameParams}{customerDetailsParams}{addressParams}{initializeRecurringString}";
        }

        public string ConstructQueryDetailsParams(HyperPayEntityType entityType, string merchantReference)
        {
            string entityIdParams = ConstructEntityIdParams(entityType);
            return $"{entityIdParams}&merchantTransactionId={merchantReference}";
        }

        public string ConstructRefundParams(Payment payment)
        {
            string entityIdParams = ConstructEntityIdParams(payment.EntityType);
            // Truncates instead of rounding and has no 1.00 floor, unlike FormatAmount: 12.349
            // becomes 1234.9, then 1234, then 12.34.
            decimal amount = (Math.Truncate(100 * payment.Amount) / 100);
            return $"{entityIdParams}&amount={amount.ToString("0.00")}&currency={_appSettings.HyperPayConfig.Currency}&paymentType=RF";
        }

        private string ConstructAddress(ClientAddress clientAddress)
        {
            // With no address, fixed placeholders for street, city, country and postcode are sent.
            if (clientAddress == null)
            {
                return "&billing.street1=Street&billing.city=Riyadh&billing.country=SA&billing.postcode=000000";
            }
            // Arabic street or city text is swapped for a placeholder. PostCode is used unchanged,
            // and a null PostCode interpolates as empty.
            string street1 = clientAddress.Street.IsArabicText() ? "Street" : clientAddress.Street;
            string city = clientAddress.City.IsArabicText() ? "Riyadh" : clientAddress.City;

            return $"&billing.street1={street1}&billing.city={city}&billing.country=SA&billing.postcode={clientAddress.PostCode}";
        }

        private string FormatAmount(decimal amount)
        {
            // True only for 0 < amount ≤ 1, which is sent as 1.00. For 0.5, 1 − 0.5 = 0.5 gives
            // "1.00". Zero gives 1 − 0 = 1, which fails the test, so it becomes "0.00". Otherwise
            // Math.Round uses midpoint-to-even, so 2.345 becomes "2.34".
            if (decimal.One - amount < decimal.One && decimal.One - amount >= decimal.Zero)
            {
                return "1.00";
            }
            else
            {
                return Math.Round(amount, 2).ToString("0.00");
            }
        }

    }
}
