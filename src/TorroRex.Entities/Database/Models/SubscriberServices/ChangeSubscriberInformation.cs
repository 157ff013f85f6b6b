namespace TorroRex.Entities.Database.Models.SubscriberServices
{
    public class ChangeSubscriberInformation
    {
    }
}
