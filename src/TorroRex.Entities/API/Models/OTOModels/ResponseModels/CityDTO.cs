/*
 * Exposes only a city's name; a null city throws NullReferenceException.
 */
namespace TorroRex.Entities.API.Models.OTOModels.ResponseModels
{
    public class CityDTO
    {
        public string Name { get; set; }

        public CityDTO(OTOCity city)
        {
            Name = city.Name;
        }
    }
}
