/*
 * Tag view that keeps both names in a nested TagNameDTO, with the id and order position.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.TagModels
{
    public class TagDetailsView
    {
        public int Id { get; set; }
        public TagNameDTO Name { get; set; }
        public int OrderPosition { get; set; }

        /// <summary>
        /// Builds a new TagNameDTO on each call. A null tag throws NullReferenceException.
        /// </summary>
        public static TagDetailsView FormTag(Tag tag)
        {
            return new TagDetailsView
            {
                Id = tag.Id,
                Name = new TagNameDTO { English = tag.NameEN, Arabic = tag.NameAR },
                OrderPosition = tag.OrderPosition
            };
        }
    }
}
