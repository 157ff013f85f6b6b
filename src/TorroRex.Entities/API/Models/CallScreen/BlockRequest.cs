namespace TorroRex.Entities.API.Models.CallScreen
{
    public class BlockRequest
    {
    }
}
