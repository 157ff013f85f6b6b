namespace TorroRex.Entities.API.Models.EmailModels
{
    public class OrderReminderEmailData
    {
    }
}
