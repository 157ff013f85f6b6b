/*
 * Caller-facing coverage result; a null response reads as not covered with no city instead of
 * throwing.
 */
namespace TorroRex.Entities.API.Models.OTOModels.ResponseModels
{
    public class CheckCoverageDTO
    {
        public bool IsCovered { get; set; }
        public string City { get; set; }

        public CheckCoverageDTO(CheckCoverageResponse response)
        {
            IsCovered = response?.IsCovered ?? false;
            City = response?.City;
        }
    }
}
