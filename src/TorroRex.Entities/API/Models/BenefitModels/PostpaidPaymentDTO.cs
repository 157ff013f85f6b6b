/*
 * Turns a payment result into its serial number and an amount converted with a configured factor.
 */
using System.Collections.Generic;
using System.Globalization;
using TorroRex.Entities.Database.Models.ArServices;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.BenefitModels
{
    public class PostpaidPaymentDTO
    {
        public string PaymentSerialNo { get; set; }
        public decimal Amount { get; set; }

        public PostpaidPaymentDTO(PaymentResultMsg response, Dictionary<SettingsType, string> settings)
        {
            PaymentSerialNo = response?.PaymentResult?.PaymentSerialNo;
            // Divides the paid amount by the factor, which is parsed with the invariant culture so
            // that a dot is always the decimal point: 500 with a factor of 100 gives 5. A missing
            // setting or a factor of 0 throws, and a null result gives 0.
            Amount = (response?.PaymentResult?.Amount ?? 0) / decimal.Parse(settings[SettingsType.Huawei_Sar_To_Huawei_Point_Conversion_Factor], CultureInfo.InvariantCulture);
        }
    }
}
