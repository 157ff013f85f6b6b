namespace TorroRex.Entities.API.Models.AttachmentModels
{
    public class AttachmentModel
    {
        public int Id { get; set; }
        public string FileUrl { get; set; }
    }
}
