namespace TorroRex.Entities.Database.Models.UtilityServices
{
    public class CalOneOffFeeRspMsgOneOffFeeListOneOffFee
    {
    }
}
