/*
 * Describes one carousel entry as sent for editing: its type, titles, an optional referenced
 * object id, an active flag, and the ids of its English and Arabic images.
 */
namespace TorroRex.Entities.API.Models.CarouselModels
{
    public class CarouselEntityEdit
    {
        public int Id { get; set; }
        public TorroRex.Entities.Enums.CarouselType Type { get; set; }
        public string TitleEn { get; set; }
        public string TitleAr { get; set; }
        public int? ReferencedObjectId { get; set; }
        public bool IsActive { get; set; }
        public int EnglishImageId { get; set; }
        public int ArabicImageId { get; set; }
    }
}
