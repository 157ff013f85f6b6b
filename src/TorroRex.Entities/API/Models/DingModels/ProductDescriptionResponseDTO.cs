namespace TorroRex.Entities.API.Models.DingModels
{
    public class ProductDescriptionResponseDTO
    {
    }
}
