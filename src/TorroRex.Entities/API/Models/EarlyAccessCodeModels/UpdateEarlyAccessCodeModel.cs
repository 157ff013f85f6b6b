using System;

namespace TorroRex.Entities.API.Models.EarlyAccessCodeModels
{
    public class UpdateEarlyAccessCodeModel
    {
        public int Id { get; set; }
        public DateTime ExpiryDate { get; set; }
        public string Passcode { get; set; }
        public string Status { get; set; }
    }
}
