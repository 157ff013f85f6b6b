/*
 * Adds the Id of the product to update to the create fields.
 */
namespace TorroRex.Entities.API.Models.ProductModels
{
    public class UpdateProductRequest : CreateProductRequest
    {
        public int Id { get; set; }
    }
}
