/*
 * Every store creation field plus the Id of the store to update.
 */
namespace TorroRex.Entities.API.Models.StoreModels.Mobile
{
    public class UpdateStoreRequest : AddStoreRequest
    {
        public int Id { get; set; }
    }
}
