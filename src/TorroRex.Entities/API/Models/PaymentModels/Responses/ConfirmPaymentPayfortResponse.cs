/*
 * Adds PayFort's reply fields to the query base: response code and message, status, transaction
 * status and message, and captured amount. CapturedAmount is a nullable long, so a reply without
 * captured_amount deserializes to null rather than zero.
 */
using Newtonsoft.Json;
using TorroRex.Entities.API.Models.PaymentModels.Base;

namespace TorroRex.Entities.API.Models.PaymentModels.Responses
{
    public class ConfirmPaymentPayfortResponse : PayFortQueryBase
    {
        [JsonProperty("response_code")]
        public string ResponseCode { get; set; }

        [JsonProperty("response_message")]
        public string ResponseMessage { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("transaction_status")]
        public string TransactionStatus { get; set; }

        [JsonProperty("transaction_message")]
        public string TransactionMessage { get; set; }

        [JsonProperty("captured_amount")]
        public long? CapturedAmount { get; set; }
    }
}
