/*
 * Registration form for a mobile user, with trimming of its text fields and a static check of the
 * phone number and e-mail.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.Auth.Mobile
{
    public class RegistrationMobile
    {
        public int? NationalityType { get; set; }
        public string PhoneNumber { get; set; }
        public string NationalityId { get; set; }
        public string Email { get; set; }
        public string OtpCode { get; set; }
        public int Nationality { get; set; }
        public PaymentType PaymentType { get; set; }
        public string Password { get; set; }

        public void CleanUpInputs()
        {
            // Password is not trimmed, so any spaces in it are kept.
            PhoneNumber = PhoneNumber?.Trim();
            NationalityId = NationalityId?.Trim();
            Email = Email?.Trim();
            OtpCode = OtpCode?.Trim();
        }

        // A number, when given, is a Saudi mobile number; an e-mail, when given, is well formed.
        public static void ValidateMobileUserInputs(RegistrationMobile registration)
        {
            // Null or empty values pass, so this check makes neither field required. The phone is
            // checked first, so input that is bad in both fields reports the phone error.
            if (!string.IsNullOrEmpty(registration.PhoneNumber) && !registration.PhoneNumber.IsValidPhoneNumber())
            {
                throw new KSAException(KSAExceptionCode.Client.InvalidMobileNumber);
            }

            if (!string.IsNullOrEmpty(registration.Email) && !registration.Email.IsValidEmail())
            {
                throw new KSAException(KSAExceptionCode.Email470001);
            }
        }
    }
}
