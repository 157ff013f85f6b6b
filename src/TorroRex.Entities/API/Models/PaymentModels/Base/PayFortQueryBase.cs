/*
 * Defines the fields common to PayFort query messages. Each JsonProperty maps a property to the
 * snake_case key Newtonsoft.Json reads and writes, for example HashedSignature to signature, so
 * renaming a property leaves the wire name unchanged.
 */
using Newtonsoft.Json;

namespace TorroRex.Entities.API.Models.PaymentModels.Base
{
    public class PayFortQueryBase
    {
        [JsonProperty("query_command")]
        public string QueryCommand { get; set; }

        [JsonProperty("access_code")]
        public string AccessCode { get; set; }

        [JsonProperty("merchant_identifier")]
        public string MerchantIdentifier { get; set; }

        [JsonProperty("merchant_reference")]
        public string MerchantReference { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("signature")]
        public string HashedSignature { get; set; }
    }
}
