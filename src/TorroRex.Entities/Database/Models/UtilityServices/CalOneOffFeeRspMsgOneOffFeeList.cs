/*
 * Wraps the array of one-off fee items in the fee response.
 */
namespace TorroRex.Entities.Database.Models.UtilityServices
{
    public class CalOneOffFeeRspMsgOneOffFeeList
    {
        public CalOneOffFeeRspMsgOneOffFeeListOneOffFee[] OneOffFee { get; set; }
    }
}
