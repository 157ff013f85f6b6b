/*
 * Invoice query input made of a phone number, an optional payment type and an optional client id.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class QueryInvoiceRequest
    {
        public string PhoneNumber { get; set; }
        public PaymentType? PaymentType { get; set; }
        public int? ClientId { get; set; }

        public QueryInvoiceRequest()
        {
        }

        /// <summary>
        /// Sets the payment type but leaves ClientId null, while the parameterless constructor
        /// leaves both nullable fields null.
        /// </summary>
        public QueryInvoiceRequest(string phoneNumber, PaymentType paymentType)
        {
            PhoneNumber = phoneNumber;
            PaymentType = paymentType;
        }
    }
}
