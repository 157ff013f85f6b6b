/*
 * Latitude and longitude pair as double values.
 */
namespace TorroRex.Entities.API.Models.OTOModels.ResponseModels
{
    public class CoordinatesModel
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
