/*
 * Customer contact and address sent with SIM orders.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.OTOModels.RequestModels
{
    public class RequestCustomer
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string City { get; set; }
        public string District { get; set; }
        public string Address { get; set; }
        public string PostCode { get; set; }

        public RequestCustomer()
        {
        }

        /// <summary>
        /// Keeps only the address fields of the given customer and takes name, email and mobile
        /// from the client: the trimmed full name, CommunicationEmail unless blank and otherwise
        /// Email, and the phone number. Either argument may be null.
        /// </summary>
        public RequestCustomer(RequestCustomer customer, Client client)
        {
            City = customer?.City;
            District = customer?.District;
            Address = customer?.Address;
            PostCode = customer?.PostCode;
            Name = $"{client?.FirstName} {client?.LastName}".Trim();
            Email = !string.IsNullOrWhiteSpace(client?.CommunicationEmail) ? client.CommunicationEmail : client?.Email;
            Mobile = client?.PhoneNumber;
        }
    }
}
