/*
 * Refund details attached to a ticket: amount and refund type as strings, plus bank name and IBAN.
 */
namespace TorroRex.Entities.API.Models.EtisalModels.CreateTT
{
    public class RefundAdditionalFields
    {
        public string AmountToBeReturned { get; set; }
        public string RefundType { get; set; }
        public string BankName { get; set; }
        public string IBAN { get; set; }
    }
}
