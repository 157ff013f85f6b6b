/*
 * Pairs a person id with a mobile number (MSISDN).
 */
namespace TorroRex.Entities.API.Models.Absher
{
    public class CreateUpdateMobileRequest
    {
        public string PersonId { get; set; }
        public string MSISDN { get; set; }
    }
}
