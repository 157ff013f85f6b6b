/*
 * Asks for sharing history, given a date string and a phone number.
 */
namespace TorroRex.Entities.API.Models.BenefitsSharing
{
    public class BenefitsHistoryRequest
    {
        public string Date { get; set; }
        public string PhoneNumber { get; set; }
    }
}
