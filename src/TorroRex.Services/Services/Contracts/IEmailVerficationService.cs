/*
 * A single asynchronous call that sends a confirmation OTP to an email address in a given service
 * language.
 */
using TorroRex.Entities.API.Models.Auth.Mobile;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IEmailVerficationService
    {
        Task SendConfirmationOTP(EmailVerify email, ServiceLanguage language);
    }
}
