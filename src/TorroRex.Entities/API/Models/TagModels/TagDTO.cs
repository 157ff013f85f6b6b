/*
 * Wraps one tag name given in both English and Arabic.
 */
namespace TorroRex.Entities.API.Models.TagModels
{
    public class TagDTO
    {
        public TagNameDTO Name { get; set; }
    }
}
