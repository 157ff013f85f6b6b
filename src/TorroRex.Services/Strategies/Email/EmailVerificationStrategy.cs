/*
 * Mail carrying the e-mail verification code: an HTML body greeting the client by encoded first
 * name and stating OTPCode, sent to Client.Email without the base page wrapper.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Strategies.Email
{
    public class EmailVerificationStrategy : BaseEmailStrategy<EmailVerificationData>
    {
        public EmailVerificationStrategy(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override string GetContent(ServiceLanguage language, EmailVerificationData emailData)
        {
            // Every language other than English gets Arabic. OTPCode is inserted as it is, without
            // HTML encoding.
            return language == ServiceLanguage.English
                ? $"<p>Hello {WebUtility.HtmlEncode(emailData.Client.FirstName)},</p><p>Your e-mail verification code is {emailData.OTPCode}.</p>"
                : $"<p>مرحباً {WebUtility.HtmlEncode(emailData.Client.FirstName)}،</p><p>رمز تأكيد بريدك الإلكتروني هو {emailData.OTPCode}.</p>";
        }

        public override string Subject(ServiceLanguage language, EmailVerificationData emailData)
        {
            return language == ServiceLanguage.English ? "Verify your e-mail" : "تأكيد البريد الإلكتروني";
        }

        /// <summary>
        /// This overrides the base Send: only Client.Email is used, CommunicationEmail is not
        /// consulted, and Client must not be null.
        /// </summary>
        public override async Task Send(ServiceLanguage language, EmailVerificationData emailData)
        {
            await _emailService.SendHtmlViaSmtp(emailData.Client.Email, Subject(language, emailData), GetContent(language, emailData));
        }
    }
}
