using System;

namespace TorroRex.Entities.API.Models.EarlyAccessCodeModels
{
    public class CreateAccessCodeModel
    {
        public string PhoneNumber { get; set; }
        public DateTime ExpiryDate { get; set; }
        public string Status { get; set; }
        public string Passcode { get; set; }
    }
}
