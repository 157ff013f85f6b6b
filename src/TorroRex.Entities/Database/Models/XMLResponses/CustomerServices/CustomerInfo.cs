namespace TorroRex.Entities.Database.Models.XMLResponses.CustomerServices
{
    public class CustomerInfo
    {
    }
}
