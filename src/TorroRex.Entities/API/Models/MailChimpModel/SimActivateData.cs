namespace TorroRex.Entities.API.Models.MailChimpModel
{
    public class SimActivateData
    {
    }
}
