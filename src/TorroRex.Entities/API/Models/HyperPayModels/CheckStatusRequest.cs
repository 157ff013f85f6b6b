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

        public string HexEncode()
        {
            return EncryptedBody;
        }
    }
}
