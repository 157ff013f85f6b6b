namespace TorroRex.Entities.API.Models.FAQTagModels
{
    public class UpdateFAQTagRequest
    {
    }
}
