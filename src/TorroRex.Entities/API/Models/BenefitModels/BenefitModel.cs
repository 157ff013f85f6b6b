/*
 * Holds one language's name, descriptions, location and attachments for a benefit.
 */
using System.Collections.Generic;
using TorroRex.Entities.API.Models.AttachmentModels;

namespace TorroRex.Entities.API.Models.BenefitModels
{
    public class BenefitModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string DescriptionTeaser { get; set; }
        public string Location { get; set; }
        public List<AttachmentModel> Attachments { get; set; } = new List<AttachmentModel>();

        /// <summary>
        /// Never returns null. If Attachments was set to null, an empty list comes back, so callers
        /// can enumerate the result without checking it first.
        /// </summary>
        public IEnumerable<AttachmentModel> GetAttachments()
        {
            return Attachments ?? new List<AttachmentModel>();
        }
    }
}
