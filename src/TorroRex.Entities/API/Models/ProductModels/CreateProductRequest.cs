namespace TorroRex.Entities.API.Models.ProductModels
{
    public class CreateProductRequest
    {
    }
}
