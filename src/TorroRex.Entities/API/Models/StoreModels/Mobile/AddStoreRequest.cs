/*
 * Input for creating a store: bilingual name, location, address and operating-time texts, contact
 * details, a store type id and an active status, all plain settable properties with no checks.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.StoreModels.Mobile
{
    /// <summary>
    /// UpdateStoreRequest derives from this class and adds only an Id, so a field added here
    /// reaches both create and update.
    /// </summary>
    public class AddStoreRequest
    {
        public int StoreTypeId { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        /// <summary>
        /// Coordinates are strings, so their format is not checked here.
        /// </summary>
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string CountryEN { get; set; }
        public string CountryAR { get; set; }
        public string RegionEN { get; set; }
        public string RegionAR { get; set; }
        public string CityEN { get; set; }
        public string CityAR { get; set; }
        public string AddressEN { get; set; }
        public string AddressAR { get; set; }
        public string OperatingTimeEN { get; set; }
        public string OperatingTimeAR { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string PickupLocationCode { get; set; }
        public ActiveStatus Status { get; set; }
    }
}
