/*
 * Holds a store's id, name, city, region, address and coordinates, set through one constructor.
 * Latitude and longitude are strings here, unlike the double coordinates on OTOCity, so they pass
 * through with no numeric parsing.
 */
namespace TorroRex.Entities.API.Models.OrderModels
{
    public class StoreDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string Address { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }

        public StoreDto(int id, string name, string city, string region, string address, string latitude, string longitude)
        {
            Id = id;
            Name = name;
            City = city;
            Region = region;
            Address = address;
            Latitude = latitude;
            Longitude = longitude;
        }
    }
}
