/*
 * Converts one raw billing invoice into display values: amounts are divided by the given factor,
 * and compact date-time texts become nullable dates.
 */
using System;
using System.Globalization;
using TorroRex.Entities.Database.Models.XMLResponses.BillingServices;

namespace TorroRex.Entities.API.Models.SimUsageModels
{
    public class InvoiceInfoDTO
    {
        public string InvoiceNumber { get; set; }
        public string BillCycleId { get; set; }
        public decimal InvoiceAmount { get; set; }
        public decimal OpenAmount { get; set; }
        public DateTime? GenerateDate { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? PaidDate { get; set; }

        public InvoiceInfoDTO(InvoiceInfo invoice, decimal factor)
        {
            InvoiceNumber = invoice.InvoiceNo;
            BillCycleId = invoice.BillCycleId;
            // For example, 11500 with a factor of 100 gives 115. A zero factor throws
            // DivideByZeroException.
            InvoiceAmount = invoice.InvoiceAmount / factor;
            OpenAmount = invoice.OpenAmount / factor;
            GenerateDate = ParseDate(invoice.InvoiceDate);
            DueDate = ParseDate(invoice.DueDate);
            PaidDate = ParseDate(invoice.SettleDate);
        }

        private static DateTime? ParseDate(string date)
        {
            // The text must be a four-digit year followed by two-digit month, day, 24-hour hour,
            // minute and second, with no separators. Null or any other form gives null instead of
            // throwing.
            return DateTime.TryParseExact(date, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed) ? parsed : null;
        }
    }
}
