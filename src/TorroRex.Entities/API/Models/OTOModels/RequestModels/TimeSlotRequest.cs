/*
 * Request for the delivery time slots at given coordinates for a delivery type; the constructor
 * copies from a coordinates model, which must not be null.
 */
using TorroRex.Entities.API.Models.OTOModels.ResponseModels;

namespace TorroRex.Entities.API.Models.OTOModels.RequestModels
{
    public class TimeSlotRequest : BaseOTORequest
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string DeliveryType { get; set; }

        public TimeSlotRequest(CoordinatesModel coordinates, string deliveryType)
        {
            Latitude = coordinates.Latitude;
            Longitude = coordinates.Longitude;
            DeliveryType = deliveryType;
        }
    }
}
