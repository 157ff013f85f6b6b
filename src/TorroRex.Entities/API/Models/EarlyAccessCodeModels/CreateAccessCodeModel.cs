/*
 * Input for creating an early access code: target phone number, passcode, expiry time and initial
 * status.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.EarlyAccessCodeModels
{
    public class CreateAccessCodeModel
    {
        public string PhoneNumber { get; set; }
        public string Passcode { get; set; }
        public DateTime ExpiryDate { get; set; }
        public EarlyAccessCodeStatus Status { get; set; }
    }
}
