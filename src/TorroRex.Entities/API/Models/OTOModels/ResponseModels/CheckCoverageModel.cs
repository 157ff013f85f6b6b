/*
 * Coordinates plus a city name, used as input for a coverage check.
 */
namespace TorroRex.Entities.API.Models.OTOModels.ResponseModels
{
    public class CheckCoverageModel : CoordinatesModel
    {
        public string City { get; set; }
    }
}
