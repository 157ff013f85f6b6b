/*
 * Store type fields plus the Id of the store type to change.
 */
namespace TorroRex.Entities.API.Models.StoreTypeModels
{
    public class UpdateStoreTypeRequest : CreateStoreTypeRequest
    {
        public int Id { get; set; }
    }
}
