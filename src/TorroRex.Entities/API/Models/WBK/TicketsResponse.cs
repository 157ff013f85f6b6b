namespace TorroRex.Entities.API.Models.WBK
{
    public class TicketsResponse
    {
    }
}
