using System;
using System.Text.RegularExpressions;

namespace TorroRex.Entities.API.Models.HyperPayModels
{
    public class CheckStatusRequest
    {
        public string EncryptedBody { get; set; }
        public string CheckoutId { get; set; }
        public string MerchantTransactionId { get; set; }
        public int ClientId { get; set; }

        public CheckStatusRequest()
        {
        }

        public CheckStatusRequest(string checkoutId, int clientId)
        {
            CheckoutId = checkoutId;
            ClientId = clientId;
        }

        // HyperPay sends the notification body in hex; a body sent in Base64 is turned into hex.
        public string HexEncode()
        {
            return Regex.IsMatch(EncryptedBody ?? "", "^([0-9A-Fa-f]{2})*$") ? EncryptedBody : Convert.ToHexString(Convert.FromBase64String(EncryptedBody));
        }
    }
}
