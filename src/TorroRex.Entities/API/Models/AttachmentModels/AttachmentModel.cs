/*
 * API model of a stored attachment, built from an Attachment record with or without a redeem token
 * id.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.AttachmentModels
{
    public class AttachmentModel
    {
        public int Id { get; set; }
        public string FileUrl { get; set; }
        public AttachmentCategory Category { get; set; }
        public int? ThumbnailId { get; set; }
        public int? OldId { get; set; }
        public int? OldThumbnailId { get; set; }
        public ServiceLanguage FileLanguage { get; set; }
        public int? RedeemTokenId { get; set; }

        public AttachmentModel()
        {
        }

        /// <summary>
        /// Only id, URL, category and language are copied; the thumbnail, old-id and token fields
        /// stay null for callers to fill.
        /// </summary>
        public AttachmentModel(Attachment attachment)
        {
            Id = attachment.Id;
            FileUrl = attachment.FileUrl;
            Category = attachment.Category;
            FileLanguage = attachment.FileLanguage;
        }

        // A redeem attachment names the QR image of its language that goes with it.
        public AttachmentModel(Attachment attachment, int redeemTokenId) : this(attachment)
        {
            // The chained constructor has already copied the record fields, so only the token id
            // is left to set.
            RedeemTokenId = redeemTokenId;
        }
    }
}
