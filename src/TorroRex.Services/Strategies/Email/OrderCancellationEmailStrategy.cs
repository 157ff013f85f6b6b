/*
 * Builds the bilingual email telling a client that an uncollected SIM order was cancelled.
 * GetContent fills the {contentText} slot of the TEMPLATE_A base content with a greeting that uses
 * the HTML-encoded first name, and Subject picks the matching title.
 */
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.Enums;
using System;
using System.Net;

namespace TorroRex.Services.Strategies.Email
{
    public class OrderCancellationEmailStrategy : BaseEmailStrategy<OrderCancellationEmailData>
    {
        public OrderCancellationEmailStrategy(IServiceProvider serviceProvider) : base(serviceProvider)
        {

        }

        public override string GetContent(ServiceLanguage language, OrderCancellationEmailData emailData)
        {
            var contentText = GetBaseContent(language, emailData, TEMPLATE_A);
            // The English text uses Client.FirstName, and every other language gets the Arabic
            // text with Client.FirstNameAR.
            var textMiddle = language == ServiceLanguage.English
                ? string.Format($"Hello {WebUtility.HtmlEncode(emailData.Client.FirstName)},\nWe are sorry that you weren't able to collect your Red Bull MOBILE SIM Card. Your order got cancelled and the number is now available for purchase online.")
                : string.Format($" مرحبًا {WebUtility.HtmlEncode(emailData.Client.FirstNameAR)}،\n يؤسفنا أنك لم تتمكن من استلام شريحة ريد بُل موبايل الخاصة بـك.  تم إلغاء طلبك وأصبح الرقم متاحًا الآن عبر الإنترنت.");


            contentText = contentText.Replace("{contentText}", textMiddle);
            return contentText;
        }

        public override string Subject(ServiceLanguage language, OrderCancellationEmailData emailData)
        {
            // Any language other than English gets the Arabic subject.
            return language != ServiceLanguage.English ? "تم إلغاء طلبك" : "Your Order Was Canceled ";
        }
    }
}
