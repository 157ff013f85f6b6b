/*
 * Notice sent when a client's password changes: a short HTML body greeting the client by encoded
 * first name, sent without the base page wrapper straight to the client's Email.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Strategies.Email
{
    public class ChangePasswordEmailStrategy : BaseEmailStrategy<ChangePasswordEmailData>
    {
        public ChangePasswordEmailStrategy(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override string GetContent(ServiceLanguage language, ChangePasswordEmailData emailData)
        {
            // Only English gets the English text and every other language gets Arabic. The Arabic
            // text also greets with FirstName, not FirstNameAR.
            return language == ServiceLanguage.English
                ? $"<p>Hello {WebUtility.HtmlEncode(emailData.Client.FirstName)},</p><p>Your password was changed. If this was not you, contact us right away.</p>"
                : $"<p>مرحباً {WebUtility.HtmlEncode(emailData.Client.FirstName)}،</p><p>تم تغيير كلمة المرور الخاصة بك. إذا لم تقم بذلك، تواصل معنا فوراً.</p>";
        }

        public override string Subject(ServiceLanguage language, ChangePasswordEmailData emailData)
        {
            return language == ServiceLanguage.English ? "Your password was changed" : "تم تغيير كلمة المرور";
        }

        /// <summary>
        /// This replaces the base lookup: it sends to Client.Email even when CommunicationEmail is
        /// set, and it needs a non-null Client.
        /// </summary>
        public override async Task Send(ServiceLanguage language, ChangePasswordEmailData emailData)
        {
            await _emailService.SendHtmlViaSmtp(emailData.Client.Email, Subject(language, emailData), GetContent(language, emailData));
        }
    }
}
