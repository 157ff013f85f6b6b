/*
 * Coverage-check request built from a city, coordinates and a delivery-type string; the
 * constructor reads the model directly, so a null model throws, and the delivery type is passed
 * through as is.
 */
using TorroRex.Entities.API.Models.OTOModels.ResponseModels;

namespace TorroRex.Entities.API.Models.OTOModels.RequestModels
{
    public class CheckCoverageRequest : BaseOTORequest
    {
        public string City { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string DeliveryType { get; set; }

        public CheckCoverageRequest(CheckCoverageModel coverage, string deliveryType)
        {
            City = coverage.City;
            Latitude = coverage.Latitude;
            Longitude = coverage.Longitude;
            DeliveryType = deliveryType;
        }
    }
}
