/*
 * Holds the cardholder-initiated transaction id string of a result.
 */
namespace TorroRex.Entities.API.Models.HyperPayModels
{
    public class ResultDetails
    {
        public string CardholderInitiatedTransactionID { get; set; }
    }
}
