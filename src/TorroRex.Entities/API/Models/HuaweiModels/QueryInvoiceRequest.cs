namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class QueryInvoiceRequest
    {
        public string PhoneNumber { get; set; }
        public TorroRex.Entities.Enums.PaymentType? PaymentType { get; set; }
    }
}
