/*
 * Warning mail after a login with a wrong password: a short HTML body greeting the client by
 * encoded first name, sent directly to Client.Email without the shared page wrapper or any
 * template.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Strategies.Email
{
    public class FailedLoginAttemptEmailStrategy : BaseEmailStrategy<FailedLoginAttemptEmailData>
    {
        public FailedLoginAttemptEmailStrategy(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override string GetContent(ServiceLanguage language, FailedLoginAttemptEmailData emailData)
        {
            // Only English gets the English text, and every other language gets Arabic. Both texts
            // greet with FirstName, which is HTML-encoded.
            return language == ServiceLanguage.English
                ? $"<p>Hello {WebUtility.HtmlEncode(emailData.Client.FirstName)},</p><p>Someone tried to log in to your account with a wrong password. If this was not you, change your password.</p>"
                : $"<p>مرحباً {WebUtility.HtmlEncode(emailData.Client.FirstName)}،</p><p>حاول أحدهم الدخول إلى حسابك بكلمة مرور خاطئة. إذا لم تكن أنت، قم بتغيير كلمة المرور.</p>";
        }

        public override string Subject(ServiceLanguage language, FailedLoginAttemptEmailData emailData)
        {
            return language == ServiceLanguage.English ? "Failed login attempt" : "محاولة دخول فاشلة";
        }

        /// <summary>
        /// This overrides the base Send, so the warning always goes to Client.Email even when a
        /// communication address is set. A null Client throws here.
        /// </summary>
        public override async Task Send(ServiceLanguage language, FailedLoginAttemptEmailData emailData)
        {
            await _emailService.SendHtmlViaSmtp(emailData.Client.Email, Subject(language, emailData), GetContent(language, emailData));
        }
    }
}
