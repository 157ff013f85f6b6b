/*
 * Pairs a carousel type's short numeric id with its display name.
 */
namespace TorroRex.Entities.API.Models.CarouselModels
{
    public class CarouselTypeDto
    {
        public short Id { get; set; }
        public string Name { get; set; }
    }
}
