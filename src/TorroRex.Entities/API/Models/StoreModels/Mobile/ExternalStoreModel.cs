/*
 * Builds an English-only store view from a StoreDetailView. The static factory copies the id, the
 * coordinates and the pickup code, and takes every text field from its EN variant.
 */
namespace TorroRex.Entities.API.Models.StoreModels.Mobile
{
    public class ExternalStoreModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string Address { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string PickupLocationCode { get; set; }

        /// <summary>
        /// Always reads the EN fields whatever the language, so Arabic texts never appear. A null
        /// store throws NullReferenceException on the first property read.
        /// </summary>
        public static ExternalStoreModel FromStoreDetails(StoreDetailView store)
        {
            return new ExternalStoreModel
            {
                Id = store.Id,
                Name = store.NameEN,
                City = store.CityEN,
                Region = store.RegionEN,
                Address = store.AddressEN,
                Latitude = store.Latitude,
                Longitude = store.Longitude,
                PickupLocationCode = store.PickupLocationCode
            };
        }
    }
}
