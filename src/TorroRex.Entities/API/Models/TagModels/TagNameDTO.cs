/*
 * English and Arabic texts of one tag name.
 */
namespace TorroRex.Entities.API.Models.TagModels
{
    public class TagNameDTO
    {
        public string English { get; set; }
        public string Arabic { get; set; }
    }
}
