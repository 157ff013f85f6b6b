/*
 * Splits a billing system's invoice list into pending and paid bills. Each invoice's amounts are
 * first converted with a factor read from settings.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TorroRex.Entities.Database.Models.XMLResponses.BillingServices;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.SimUsageModels
{
    public class BillHistoryResponseDTO
    {
        public List<InvoiceInfoDTO> PendingBills { get; set; } = new List<InvoiceInfoDTO>();
        public List<InvoiceInfoDTO> PaidBills { get; set; } = new List<InvoiceInfoDTO>();

        // A bill whose open amount is below the minimum partial amount counts as paid.
        public BillHistoryResponseDTO(QueryInvoiceRspMsg response, Dictionary<SettingsType, string> settings, decimal minPartialBillAmount)
        {
            // The factor is parsed with invariant culture, so a dot is the decimal separator. A
            // missing key or unparsable text throws here, and a zero factor throws later during
            // division.
            decimal factor = decimal.Parse(settings[SettingsType.Huawei_Sar_To_Huawei_Point_Conversion_Factor], CultureInfo.InvariantCulture);
            // A null response or null invoice array yields two empty lists.
            foreach (InvoiceInfoDTO invoice in (response?.InvoiceInfo ?? new InvoiceInfo[0]).Select(i => new InvoiceInfoDTO(i, factor)))
            {
                // With a minimum of 5, open 7 is pending, while open 3 or 0 is paid. With a zero
                // minimum, open 0 is still paid because of the first test.
                if (invoice.OpenAmount > 0 && invoice.OpenAmount >= minPartialBillAmount)
                {
                    PendingBills.Add(invoice);
                }
                else
                {
                    PaidBills.Add(invoice);
                }
            }
        }
    }
}
