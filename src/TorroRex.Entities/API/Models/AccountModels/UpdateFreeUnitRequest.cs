/*
 * The create-request fields plus the Id of the free unit being changed.
 */
namespace TorroRex.Entities.API.Models.AccountModels
{
    public class UpdateFreeUnitRequest : CreateFreeUnitRequest
    {
        public int Id { get; set; }
    }
}
