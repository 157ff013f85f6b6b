/*
 * Mobile verification reply that carries only the base code, message and TCN, and
 * MobileVerificationDTO reads its code.
 */
namespace TorroRex.Entities.Database.Models.Semati.MobileVerification
{
    public class MobileVerificationResponse : BaseSematiResponse
    {
    }
}
