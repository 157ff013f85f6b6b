/*
 * Flat tag row with both names and its order position.
 */
namespace TorroRex.Entities.API.Models.TagModels
{
    public class TagGridView
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public int OrderPosition { get; set; }
    }
}
