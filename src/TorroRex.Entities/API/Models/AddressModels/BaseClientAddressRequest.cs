/*
 * Address fields sent when saving a client address, with a method to tidy the text in place.
 */
namespace TorroRex.Entities.API.Models.AddressModels
{
    public class BaseClientAddressRequest
    {
        public string Name { get; set; }
        public string AddressType { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string ZipCode { get; set; }
        public bool IsDefault { get; set; }
        public bool IsNationalAddress { get; set; }

        /// <summary>
        /// Trims every text field while leaving nulls as null and the two flags untouched. Call
        /// this before validation, so surrounding spaces never reach later checks or storage.
        /// </summary>
        public void CleanUpInputs()
        {
            Name = Name?.Trim();
            AddressType = AddressType?.Trim();
            City = City?.Trim();
            Province = Province?.Trim();
            AddressLine1 = AddressLine1?.Trim();
            AddressLine2 = AddressLine2?.Trim();
            ZipCode = ZipCode?.Trim();
        }
    }
}
