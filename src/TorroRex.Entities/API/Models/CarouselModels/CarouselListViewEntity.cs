/*
 * Describes a carousel entry trimmed down for a list.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.CarouselModels
{
    public class CarouselListViewEntity
    {
        public int Id { get; set; }
        public CarouselType Type { get; set; }
        public string TitleEn { get; set; }
        public string TitleAr { get; set; }
        public bool IsActive { get; set; }
        public string ImageUrlEn { get; set; }

        /// <summary>
        /// Keeps only the English image URL and drops the referenced object and both image ids, so
        /// showing the Arabic image or following the reference needs the details view.
        /// </summary>
        public CarouselListViewEntity(CarouselEntity entity)
        {
            Id = entity.Id;
            Type = entity.Type;
            TitleEn = entity.TitleEn;
            TitleAr = entity.TitleAr;
            IsActive = entity.IsActive;
            ImageUrlEn = entity.ImageUrlEn;
        }
    }
}
