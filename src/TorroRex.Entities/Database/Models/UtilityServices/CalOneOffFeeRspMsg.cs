/*
 * Response message carrying the common response header plus the list of one-off fees.
 */
namespace TorroRex.Entities.Database.Models.UtilityServices
{
    public class CalOneOffFeeRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public CalOneOffFeeRspMsgOneOffFeeList OneOffFeeList { get; set; }
    }
}
