/*
 * Slim mobile view copied from an AttachmentModel: id, URL and category only, leaving out
 * thumbnail, language and token fields.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.AttachmentModels
{
    public class AttachmentMobileView
    {
        public int Id { get; set; }
        public string FileUrl { get; set; }
        public AttachmentCategory Category { get; set; }

        public AttachmentMobileView(AttachmentModel attachment)
        {
            Id = attachment.Id;
            FileUrl = attachment.FileUrl;
            Category = attachment.Category;
        }
    }
}
