/*
 * Holds an object id with its English and Arabic names.
 */
namespace TorroRex.Entities.API.Models.CarouselModels
{
    public class ReferencedObjectDto
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
    }
}
