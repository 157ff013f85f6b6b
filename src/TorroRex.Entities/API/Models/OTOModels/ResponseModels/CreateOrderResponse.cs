/*
 * Order-creation response carrying the returned identifier in OtoId.
 */
namespace TorroRex.Entities.API.Models.OTOModels.ResponseModels
{
    public class CreateOrderResponse : BaseOTOResponse
    {
        public string OtoId { get; set; }
    }
}
