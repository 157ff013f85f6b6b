/*
 * Holds a named city with its latitude and longitude as double values.
 */
namespace TorroRex.Entities.API.Models.OTOModels.ResponseModels
{
    public class OTOCity
    {
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
