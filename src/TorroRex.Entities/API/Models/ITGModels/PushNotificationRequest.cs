namespace TorroRex.Entities.API.Models.ITGModels
{
    public class PushNotificationRequest
    {
    }
}
