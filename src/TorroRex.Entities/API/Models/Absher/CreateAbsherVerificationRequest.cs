/*
 * Request to start an identity verification for a line (MSISDN, ICCID), a person id and its type,
 * with an access token and order id.
 */
namespace TorroRex.Entities.API.Models.Absher
{
    public class CreateAbsherVerificationRequest
    {
        public string MSISDN { get; set; }
        public string ICCID { get; set; }
        public int PersonIdType { get; set; }
        public string PersonId { get; set; }
        public string AccessToken { get; set; }
        public int OrderId { get; set; }
        public string ServiceName { get; set; }
        public string NationalityCode { get; set; }
    }
}
