/*
 * Health-check reply that adds nothing to BaseOTOResponse.
 */
using TorroRex.Entities.API.Models.OTOModels.ResponseModels;

namespace TorroRex.Entities.Database.Models
{
    public class HealthCheckResponse : BaseOTOResponse
    {
    }
}
