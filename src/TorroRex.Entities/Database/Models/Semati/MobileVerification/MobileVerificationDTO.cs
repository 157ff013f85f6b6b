/*
 * Turns a mobile verification response into a plain result. IsMatched is true only when the
 * response code is exactly 1200, and the code and message are copied as they are. The response
 * passed in must not be null.
 */
namespace TorroRex.Entities.Database.Models.Semati.MobileVerification
{
    public class MobileVerificationDTO
    {
        public bool IsMatched { get; set; }
        public int Code { get; set; }
        public string Message { get; set; }

        public MobileVerificationDTO()
        {
        }

        public MobileVerificationDTO(MobileVerificationResponse response)
        {
            IsMatched = response.Code == 1200;
            Code = response.Code;
            Message = response.Message;
        }
    }
}
