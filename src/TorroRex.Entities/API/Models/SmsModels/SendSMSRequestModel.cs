namespace TorroRex.Entities.API.Models.SmsModels
{
    public class SendSMSRequestModel
    {
    }
}
