/*
 * Result model carrying only the passcode verification status enum value.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.EarlyAccessCodeModels
{
    public class VerifyPasscodeDTO
    {
        public PasscodeVerificationStatus VerificationStatus { get; set; }
    }
}
