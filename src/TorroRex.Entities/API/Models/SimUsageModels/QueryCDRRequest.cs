/*
 * Asks for CDR rows of a number and bill cycle, paged by total, begin and fetch row counts, with
 * an optional payment type.
 */
namespace TorroRex.Entities.API.Models.SimUsageModels
{
    public class QueryCDRRequest
    {
        public string PhoneNumber { get; set; }
        public string BillCycleId { get; set; }
        public int TotalRowNum { get; set; }
        public int BeginRowNum { get; set; }
        public int FetchRowNum { get; set; }
        public TorroRex.Entities.Enums.PaymentType? PaymentType { get; set; }
    }
}
