/*
 * Outer envelope holding a single PickESimResponse.
 */
namespace TorroRex.Entities.Database.Models.InventoryServices
{
    public class PickUpEsim_Rsp
    {
        public TorroRex.Entities.API.Models.HuaweiModels.PickESimResponse PickESimResponse { get; set; }
    }
}
