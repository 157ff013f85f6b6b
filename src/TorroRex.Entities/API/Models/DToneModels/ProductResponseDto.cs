namespace TorroRex.Entities.API.Models.DToneModels
{
    public class ProductResponseDto
    {
    }
}
