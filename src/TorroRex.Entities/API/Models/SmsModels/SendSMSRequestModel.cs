/*
 * Carries a serial number, a contact number and message text for an SMS send.
 */
namespace TorroRex.Entities.API.Models.SmsModels
{
    public class SendSMSRequestModel
    {
        public string SerialNumber { get; set; }
        public string LaunchContactNumber { get; set; }
        public string Message { get; set; }
    }
}
