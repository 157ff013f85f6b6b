namespace TorroRex.Entities.API.Models.ContactUsModels.Requests
{
    public class CreateContactUsRequest
    {
    }
}
