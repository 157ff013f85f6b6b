/*
 * Pairs a carousel type with the list of entries given for it.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.CarouselModels
{
    public class AddCarouselRequestDTO
    {
        public TorroRex.Entities.Enums.CarouselType Type { get; set; }
        public List<CarouselEntityEdit> Carousel { get; set; }
    }
}
