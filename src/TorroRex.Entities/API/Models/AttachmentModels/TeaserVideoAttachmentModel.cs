/*
 * Teaser-video attachment model that also carries a file name and a thumbnail record.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.AttachmentModels
{
    public class TeaserVideoAttachmentModel : AttachmentModel
    {
        public string FileName { get; set; }
        public Attachment Thumbnail { get; set; }

        public static TeaserVideoAttachmentModel FromAttachment(Attachment attachment)
        {
            // Copies only id, URL and file name; category, language and Thumbnail stay at their
            // defaults until callers set them.
            return new TeaserVideoAttachmentModel
            {
                Id = attachment.Id,
                FileUrl = attachment.FileUrl,
                FileName = attachment.FileName
            };
        }
    }
}
