/*
 * Paging counters as integers: the total rows, the first row to read and the number of rows to
 * fetch.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class RechargeLogPagingInfo
    {
        public int TotalRowNumber { get; set; }
        public int BeginRowNumber { get; set; }
        public int FetchRowNumber { get; set; }
    }
}
