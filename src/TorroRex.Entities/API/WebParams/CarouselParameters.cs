/*
 * Carousel query with optional type and active filters; null leaves either one unset.
 */
namespace TorroRex.Entities.API.WebParams
{
    public class CarouselParameters : TorroRex.Entities.API.WebParams.Base.WebParameters
    {
        public TorroRex.Entities.Enums.CarouselType? Type { get; set; }
        public bool? IsActive { get; set; }
    }
}
