namespace TorroRex.Entities.Database.Models.CallScreenServices
{
    public class ManageCallScreenRspMsg
    {
    }
}
