/*
 * Outer envelope holding the one-off fee response message.
 */
namespace TorroRex.Entities.Database.Models.UtilityServices
{
    public class CalOneOffFee_Rsp
    {
        public CalOneOffFeeRspMsg CalOneOffFeeRspMsg { get; set; }
    }
}
