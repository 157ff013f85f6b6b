/*
 * Semati mobile verification request with the number to check, the person id and its numeric type,
 * and the operator TCN.
 */
namespace TorroRex.Entities.Database.Models.Semati.MobileVerification
{
    public class MobileVerificationRequest : BaseSematiRequest
    {
        public string MobileNumber { get; set; }
        public string PersonId { get; set; }
        public int PersonIdType { get; set; }
        public string OperatorTCN { get; set; }
    }
}
