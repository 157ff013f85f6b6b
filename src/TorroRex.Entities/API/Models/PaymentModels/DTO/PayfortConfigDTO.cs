/*
 * Copies the PayFort access code, merchant identifier and SHA request and response phrases out of
 * a PayFortConfig and tags them with a payment method, so several methods can each hold their own
 * settings object built from one or more configs.
 */
using TorroRex.Common.Configuration;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PaymentModels.DTO
{
    public class PayfortConfigDTO
    {
        public string AccessCode { get; set; }
        public string MerchantIdentifier { get; set; }
        public string ShaRequestPhrase { get; set; }
        public string ShaResponsePhrase { get; set; }
        public PaymentMethod PaymentMethod { get; set; }

        public PayfortConfigDTO(PayFortConfig config, PaymentMethod paymentMethod)
        {
            AccessCode = config.AccessCode;
            MerchantIdentifier = config.MerchantIdentifier;
            ShaRequestPhrase = config.ShaRequestPhrase;
            ShaResponsePhrase = config.ShaResponsePhrase;
            PaymentMethod = paymentMethod;
        }
    }
}
