/*
 * Notification envelope made of a type string and a status response payload.
 */
namespace TorroRex.Entities.API.Models.HyperPayModels
{
    public class NotificationContent
    {
        public string Type { get; set; }
        public StatusResponse Payload { get; set; }
    }
}
