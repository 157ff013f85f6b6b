/*
 * Pairs a client with the phone number named in a porting email.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.EmailModels
{
    public class PortingNumberEmailData
    {
        public Client Client { get; set; }
        public string PhoneNumber { get; set; }
    }
}
