/*
 * Groups a stored order, a textual order type and its delivery details.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class FullOrderDTO
    {
        public OtoOrder Base { get; set; }
        public string OrderType { get; set; }

        public DeliveryOrderDetails Details { get; set; }
    }
}
