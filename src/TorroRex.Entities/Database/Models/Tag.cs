/*
 * A tag with English and Arabic names and an order position. FromEditModel builds a new tag at the
 * given position and fills its names through ExtractDetails. ExtractDetails can also rename an
 * existing tag while leaving its position unchanged. details.Name must not be null, or reading
 * English throws a NullReferenceException.
 */
using System;
using TorroRex.Entities.API.Models.TagModels;

namespace TorroRex.Entities.Database.Models
{
    public class Tag
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public int OrderPosition { get; set; }
        public int? AddedBy { get; set; }
        public DateTime AddedDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }

        public static Tag FromEditModel(TagDTO details, int orderPosition)
        {
            var tag = new Tag { OrderPosition = orderPosition };
            tag.ExtractDetails(details);
            return tag;
        }

        public void ExtractDetails(TagDTO details)
        {
            NameEN = details.Name.English;
            NameAR = details.Name.Arabic;
        }
    }
}
