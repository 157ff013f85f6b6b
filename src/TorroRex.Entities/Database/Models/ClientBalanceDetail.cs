namespace TorroRex.Entities.Database.Models
{
    public class ClientBalanceDetail
    {
    }
}
