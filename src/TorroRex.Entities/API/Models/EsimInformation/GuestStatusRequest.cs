/*
 * Guest status input: a BrireroNumber, a backup phone number and a national id.
 */
namespace TorroRex.Entities.API.Models.EsimInformation
{
    public class GuestStatusRequest
    {
        public string BrireroNumber { get; set; }
        public string BackupPhoneNumber { get; set; }
        public string NationalId { get; set; }
    }
}
