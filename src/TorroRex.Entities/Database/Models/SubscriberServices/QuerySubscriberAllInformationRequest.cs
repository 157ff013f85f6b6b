namespace TorroRex.Entities.Database.Models.SubscriberServices
{
    public class QuerySubscriberAllInformationRequest
    {
    }
}
