namespace TorroRex.Entities.API.Models.CarouselModels
{
    public class AddCarouselRequestDTO
    {
    }
}
