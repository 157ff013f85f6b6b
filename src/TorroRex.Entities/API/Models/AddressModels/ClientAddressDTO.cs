/*
 * API view of a saved client address, built from a ClientAddress record or left empty for binding.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.AddressModels
{
    public class ClientAddressDTO
    {
        public int Id { get; set; }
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
        /// Parameterless constructor for serializers and object initializers.
        /// </summary>
        public ClientAddressDTO()
        {
        }

        public ClientAddressDTO(ClientAddress address)
        {
            Id = address.Id;
            Name = address.Name;
            AddressType = address.AddressType;
            City = address.City;
            Province = address.Province;
            // The record uses different names: AddressLine1 comes from Street, AddressLine2 from
            // AddressLine4 and ZipCode from PostCode. Keep this mapping in step with whatever
            // writes those record fields.
            AddressLine1 = address.Street;
            AddressLine2 = address.AddressLine4;
            ZipCode = address.PostCode;
            IsDefault = address.IsDefault;
            IsNationalAddress = address.IsNationalAddress;
        }
    }
}
