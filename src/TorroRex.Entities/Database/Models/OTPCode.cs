/*
 * A one-time code sent to a phone number or an e-mail address, with its type, a retry counter and
 * the time it was created.
 */
using System;
using TorroRex.Common.Extensions;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class OTPCode
    {
        /// <summary>
        /// The value RetryCount starts from when the recipient constructor builds a code.
        /// </summary>
        public const int Retries = 3;

        public int Id { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string ConfirmationCode { get; set; }
        public OTPType Type { get; set; }
        public int RetryCount { get; set; }
        public DateTime? AddedDate { get; set; }

        /// <summary>
        /// Sets nothing, so RetryCount is 0 and AddedDate and both recipients are null.
        /// </summary>
        public OTPCode()
        {
        }

        // A code sent by SMS is kept under the number in its 9665… form, one sent by e-mail under the address.
        public OTPCode(string recipient, string confirmationCode, OTPType type)
        {
            if (type == OTPType.SMS)
            {
                PhoneNumber = recipient.ToSaudiNationalNumber();
            }
            else
            {
                // Any type other than SMS is treated as e-mail, and PhoneNumber stays null.
                Email = recipient;
            }
            ConfirmationCode = confirmationCode;
            Type = type;
            RetryCount = Retries;
            // Stamped in UTC.
            AddedDate = DateTime.UtcNow;
        }
    }
}
