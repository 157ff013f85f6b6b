namespace TorroRex.Entities.Database.Models.CallScreenServices
{
    public class CallScreen_DeactivateRspMsg
    {
    }
}
