/*
 * Lowercase snake_case property names match those incoming keys by name; every value, amount
 * included, arrives as a string.
 */
namespace TorroRex.Entities.API.Models.PaymentModels.Requests
{
    public class DirectTransactionFeedbackRequest
    {
        public string merchant_reference { get; set; }
        public string status { get; set; }
        public string amount { get; set; }
        public string signature { get; set; }
    }
}
