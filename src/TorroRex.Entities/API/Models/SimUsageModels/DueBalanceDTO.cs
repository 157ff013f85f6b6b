/*
 * Due balance and invoice number of one bill cycle month; the constructor sets only the month, so
 * the balance starts at 0.
 */
namespace TorroRex.Entities.API.Models.SimUsageModels
{
    public class DueBalanceDTO
    {
        public string BillCycleMonth { get; set; }
        public decimal DueBalance { get; set; }
        public string InvoiceNumber { get; set; }

        public DueBalanceDTO(string billCycleMonth)
        {
            BillCycleMonth = billCycleMonth;
        }
    }
}
