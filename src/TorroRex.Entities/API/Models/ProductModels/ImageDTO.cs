/*
 * Reduces an Attachment to its id and file URL; a null attachment throws on construction.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.ProductModels
{
    public class ImageDTO
    {
        public int Id { get; set; }
        public string Url { get; set; }

        public ImageDTO(Attachment attachment)
        {
            Id = attachment.Id;
            Url = attachment.FileUrl;
        }
    }
}
