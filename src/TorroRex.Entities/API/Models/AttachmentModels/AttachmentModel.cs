namespace TorroRex.Entities.API.Models.AttachmentModels
{
    public class AttachmentModel
    {
    }
}
