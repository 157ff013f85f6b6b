/*
 * Builds the bilingual reminder urging a client to collect a booked number. GetContent puts a
 * message naming the phone number into the {contentText} slot of the TEMPLATE_A base content, and
 * Subject returns the matching title.
 */
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.Enums;
using System;
using System.Net;

namespace TorroRex.Services.Strategies.Email
{
    public class OrderReminderEmailStrategy : BaseEmailStrategy<OrderReminderEmailData>
    {
        public OrderReminderEmailStrategy(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        public override string GetContent(ServiceLanguage language, OrderReminderEmailData emailData)
        {
            var content = GetBaseContent(language, emailData, TEMPLATE_A);
            // Only the English text greets the client, by HTML-encoded first name; both versions
            // show the phone number in brackets.
            var text = language == ServiceLanguage.English
                ? string.Format($"Hello {WebUtility.HtmlEncode(emailData.Client.FirstName)}, hurry up! Collect your Red Bull MOBILE number ({emailData.PhoneNumber}) to step into the World of Red Bull and unlock exclusive workshops, experiences, and events!")
                : string.Format($"قم باستلام رقم ريدبُل موبايل الخاص بك ({emailData.PhoneNumber}) بأسرع وقت وادخل عالم ريد بُل الغير عادي عالم مليء بالتجارب، و الفعاليات.");
            
            content = content.Replace("{contentText}", text);

            return content;
        }

        public override string Subject(ServiceLanguage language, OrderReminderEmailData emailData)
        {
            // Any non-English language falls back to the Arabic subject.
            return language != ServiceLanguage.English ? "استلم رقم ريد بُل موبايل الخاص بك" : "Collect Your Red Bull MOBILE Number";
        }
    }
}
