/*
 * Mail carrying a password reset code: an HTML body greeting the client by encoded first name and
 * stating OTPCode, sent straight to Client.Email without the base page wrapper.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Strategies.Email
{
    public class ForgotPasswordEmailStrategy : BaseEmailStrategy<ForgotPasswordEmailData>
    {
        public ForgotPasswordEmailStrategy(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override string GetContent(ServiceLanguage language, ForgotPasswordEmailData emailData)
        {
            // Every language other than English gets Arabic. OTPCode goes into the body without
            // HTML encoding, unlike the name.
            return language == ServiceLanguage.English
                ? $"<p>Hello {WebUtility.HtmlEncode(emailData.Client.FirstName)},</p><p>Your password reset code is {emailData.OTPCode}.</p>"
                : $"<p>مرحباً {WebUtility.HtmlEncode(emailData.Client.FirstName)}،</p><p>رمز إعادة تعيين كلمة المرور هو {emailData.OTPCode}.</p>";
        }

        public override string Subject(ServiceLanguage language, ForgotPasswordEmailData emailData)
        {
            return language == ServiceLanguage.English ? "Your password reset code" : "رمز إعادة تعيين كلمة المرور";
        }

        /// <summary>
        /// This overrides the base Send: it uses Client.Email only, ignores CommunicationEmail, and
        /// needs a non-null Client.
        /// </summary>
        public override async Task Send(ServiceLanguage language, ForgotPasswordEmailData emailData)
        {
            await _emailService.SendHtmlViaSmtp(emailData.Client.Email, Subject(language, emailData), GetContent(language, emailData));
        }
    }
}
