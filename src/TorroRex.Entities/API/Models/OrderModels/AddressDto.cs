/*
 * Holds a postal address as five strings set by one constructor in the order city, province,
 * address line, street, post code; since every parameter is a string, arguments swapped by mistake
 * still compile.
 */
namespace TorroRex.Entities.API.Models.OrderModels
{
    public class AddressDto
    {
        public string City { get; set; }
        public string Province { get; set; }
        public string AddressLine { get; set; }
        public string Street { get; set; }
        public string PostCode { get; set; }

        public AddressDto(string city, string province, string addressLine, string street, string postCode)
        {
            City = city;
            Province = province;
            AddressLine = addressLine;
            Street = street;
            PostCode = postCode;
        }
    }
}
