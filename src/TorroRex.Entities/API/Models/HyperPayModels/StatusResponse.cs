/*
 * Status of one payment: type, brand, amount as text, merchant transaction id, plus optional
 * registration id and result details.
 */
namespace TorroRex.Entities.API.Models.HyperPayModels
{
    public class StatusResponse : BaseHyperPayResponse
    {
        public string PaymentType { get; set; }
        public string PaymentBrand { get; set; }
        public string Amount { get; set; }
        public string MerchantTransactionId { get; set; }
        public string RegistrationId { get; set; }
        public ResultDetails ResultDetails { get; set; }

        public StatusResponse()
        {
        }

        /// <summary>
        /// Copy constructor, and status must not be null. Id, result and payment fields are always
        /// copied, but RegistrationId and ResultDetails are copied only when copyRegistration is
        /// true and stay null otherwise. The copied Result and ResultDetails objects are shared by
        /// reference with the source.
        /// </summary>
        public StatusResponse(StatusResponse status, bool copyRegistration)
        {
            Id = status.Id;
            Result = status.Result;
            PaymentType = status.PaymentType;
            PaymentBrand = status.PaymentBrand;
            Amount = status.Amount;
            MerchantTransactionId = status.MerchantTransactionId;
            if (copyRegistration)
            {
                RegistrationId = status.RegistrationId;
                ResultDetails = status.ResultDetails;
            }
        }
    }
}
