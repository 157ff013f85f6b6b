/*
 * Delivery address block used in order creation, filled from a client address DTO, a client
 * address entity or a store. Each factory accepts a null source and then returns an object whose
 * fields are all null.
 */
using TorroRex.Entities.API.Models.AddressModels;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.OTOModels.RequestModels
{
    public class OTOCustomer
    {
        public string Address { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string ZipCode { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }

        /// <summary>
        /// Province maps to District, and coordinates are left null, since only the store variant
        /// sets them.
        /// </summary>
        public static OTOCustomer FromClientAddress(ClientAddressDTO address)
        {
            return new OTOCustomer
            {
                Address = address?.AddressLine1,
                District = address?.Province,
                City = address?.City,
                ZipCode = address?.ZipCode
            };
        }

        public static OTOCustomer FromClientAddress(ClientAddress address)
        {
            // Wraps the entity in a ClientAddressDTO and delegates, keeping null as null.
            return FromClientAddress(address == null ? null : new ClientAddressDTO(address));
        }

        /// <summary>
        /// Uses the store's English address, region and city fields.
        /// </summary>
        public static OTOCustomer FromStore(Store store)
        {
            return new OTOCustomer
            {
                Address = store?.AddressEN,
                District = store?.RegionEN,
                City = store?.CityEN,
                Latitude = store?.Latitude,
                Longitude = store?.Longitude
            };
        }
    }
}
