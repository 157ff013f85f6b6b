/*
 * Confirms receipt of a number porting request. The text goes into TEMPLATE_A inside the shared
 * page, and the inherited Send picks the recipient from the data's Client by reflection,
 * preferring its communication address.
 */
using System;
using System.Net;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Strategies.Email
{
    public class NumberPortingEmailStrategy : BaseEmailStrategy<PortingNumberEmailData>
    {
        public NumberPortingEmailStrategy(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override string GetContent(ServiceLanguage language, PortingNumberEmailData emailData)
        {
            var content = GetBaseContent(language, emailData, TEMPLATE_A);
            // English gets FirstName and any other language gets Arabic with FirstNameAR. The
            // phone number is HTML-encoded in both.
            var text = language == ServiceLanguage.English
                ? $"Hello {WebUtility.HtmlEncode(emailData.Client.FirstName)},\nYour request to move your number {WebUtility.HtmlEncode(emailData.PhoneNumber)} to Red Bull MOBILE has been received. We will let you know as soon as the porting is complete."
                : $"مرحبًا {WebUtility.HtmlEncode(emailData.Client.FirstNameAR)}،\nتم استلام طلب نقل رقمك {WebUtility.HtmlEncode(emailData.PhoneNumber)} إلى ريد بُل موبايل. سنبلغك فور اكتمال عملية النقل.";
            return content.Replace("{contentText}", text);
        }

        public override string Subject(ServiceLanguage language, PortingNumberEmailData emailData)
        {
            // The test is inverted compared with GetContent, but the split is the same: English
            // gets the English subject and everything else gets Arabic.
            return language != ServiceLanguage.English ? "طلب نقل الرقم" : "Your Number Porting Request";
        }
    }
}
