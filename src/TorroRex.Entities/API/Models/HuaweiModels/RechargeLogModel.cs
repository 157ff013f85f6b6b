/*
 * Recharge log query made of a phone number, a time window and paging counters.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class RechargeLogModel
    {
        public string PhoneNumber { get; set; }
        public RechargeLogTimePeriod TimePeriod { get; set; }
        public RechargeLogPagingInfo PagingInfo { get; set; }
    }
}
