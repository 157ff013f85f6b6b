/*
 * Turns a store entity into a single-language view for the mobile app. The factory picks each text
 * field by language and copies the phone number and coordinates unchanged.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.StoreModels.Mobile
{
    public class StoreMobileModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
        public string OperatingTime { get; set; }
        public string PhoneNumber { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }

        public static StoreMobileModel FromStore(Store store, ServiceLanguage language)
        {
            // Only English selects the EN fields; Arabic and any other language value get the AR
            // fields. This is the reverse of SocialMediaLookupDto, which falls back to English.
            var english = language == ServiceLanguage.English;
            return new StoreMobileModel
            {
                Id = store.Id,
                Name = english ? store.NameEN : store.NameAR,
                City = english ? store.CityEN : store.CityAR,
                Address = english ? store.AddressEN : store.AddressAR,
                OperatingTime = english ? store.OperatingTimeEN : store.OperatingTimeAR,
                PhoneNumber = store.PhoneNumber,
                Latitude = store.Latitude,
                Longitude = store.Longitude
            };
        }
    }
}
