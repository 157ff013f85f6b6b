/*
 * One-time-code operations: sending codes by phone and by email, validating a submitted code
 * against an OTP type, counting codes for reports, and building auto-payment SMS text from a
 * supplied code.
 */
using TorroRex.Entities.API.Models.Auth.Mobile;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IOTPCodeService
    {
        Task SendPhoneConfirmationCode(PhoneNumberMobile login, ServiceLanguage language);
        Task SendEmailConfirmationCode(ServiceLanguage language, string email, Client client);
        /// <summary>
        /// clientId is optional and defaults to null.
        /// </summary>
        Task ValidateConfirmationCode(string clientInfo, string confirmationCode, OTPType type, int? clientId = null);
        Task SendEmailVerificationCode(ServiceLanguage language, string email);
        Task<TotalsBase> GetTotals(OtpCodeParameters parameters);
        Task<string> GetAutoPaymentSMS(PhoneNumberMobile request, ServiceLanguage language, string code);
    }
}
