/*
 * Pairs a tag id with the order position to give it.
 */
namespace TorroRex.Entities.API.Models.TagModels
{
    public class TagOrderDTO
    {
        public int Id { get; set; }
        public int OrderPosition { get; set; }
    }
}
