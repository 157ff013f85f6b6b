/*
 * Coverage result: whether the location is covered, and the city.
 */
namespace TorroRex.Entities.API.Models.OTOModels.ResponseModels
{
    public class CheckCoverageResponse : BaseOTOResponse
    {
        public bool IsCovered { get; set; }
        public string City { get; set; }
    }
}
