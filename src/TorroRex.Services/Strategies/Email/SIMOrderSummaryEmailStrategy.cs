/*
 * Builds the payment confirmation for a booked SIM card. GetContent picks a message by pickup type
 * (delivery or store collection) and by language, and places it in the TEMPLATE_D base content. It
 * then fills the order summary slots from the receipt data, with prices suffixed by SAR. Subject
 * returns the matching title.
 */
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.Enums;
using System;
using System.Linq;

namespace TorroRex.Services.Strategies.Email
{
    public class SIMOrderSummaryEmailStrategy : BaseEmailStrategy<SIMOrderSummaryEmailData>
    {
        public SIMOrderSummaryEmailStrategy(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override string GetContent(ServiceLanguage language, SIMOrderSummaryEmailData emailData)
        {
            var content = GetBaseContent(language, emailData, TEMPLATE_D);
            string contentText;
            // Any pickup type other than Delivery gets the text that sends the client to the
            // selected store.
            if (emailData.PickupType == PickupType.Delivery)
            {
                contentText = language == ServiceLanguage.English
                    ? string.Format($@"Hello,

Your payment was successful and your Red Bull MOBILE SIM Card is now booked. Your order ID is {emailData.OrderId} and will be shortly delivered to you.
                        
Unlock an unusal world!")
                    : string.Format($@"مرحبًا،

تم انشاء  طلبك رقم {emailData.OrderId} بنجاح، وسوف تستلم الشريحة الخاصة بك قريباً.

تعال و شوف عالم غير العادة");
            }
            else
            {
                contentText = language == ServiceLanguage.English
                   ? string.Format($@"Hello, 

Your payment was successful and your Red Bull MOBILE SIM Card is now booked. Your order ID is {emailData.OrderId}. 

Please visit the store you have selected during the number booking to collect your SIM card and unlock an unusal world!")
                   : string.Format($@"مرحبًا،

تم الدفع و حجز رقم ريد بُل موبايل بنجاح. رقم الطلب {emailData.OrderId}.

 يرجى زيارة المتجر الذي اخترته خلال عملية حجز الرقم لإستلام شريحتك.

 تعال و شوف عالم غير العادة.");
            }

            // Subtotal and VAT are read by position, ReceiptFields[0] and ReceiptFields[1], so the
            // data must hold at least two receipt fields in that order. Their titles come from the
            // data rather than the chosen language. The total is the first Totals entry whose
            // Title is exactly "Total", a case-sensitive match, while the Total label itself is
            // localised.
            content = content.Replace("{contentText}", contentText)
                             .Replace("{orderSummaryTitle}", language == ServiceLanguage.English ? "Order Summary" : "ملخص الطلب")
                             .Replace("{subtotalTitle}", emailData.OrderSummary.ReceiptFields[0].Title)
                             .Replace("{subtotalValue}", string.Format($"{emailData.OrderSummary.ReceiptFields[0].Price} SAR"))
                             .Replace("{vatTitle}", emailData.OrderSummary.ReceiptFields[1].Title)
                             .Replace("{vatValue}", string.Format($"{emailData.OrderSummary.ReceiptFields[1].Price} SAR"))
                             .Replace("{totalTitle}", language == ServiceLanguage.English ? "Total" : "المجموع")
                             .Replace("{totalValue}", string.Format($"{emailData.OrderSummary.Totals.Where(t => t.Title == "Total").FirstOrDefault().Price} SAR"));

            return content;
        }

        public override string Subject(ServiceLanguage language, SIMOrderSummaryEmailData emailData)
        {
            // Any non-English language gets the Arabic subject.
            return language != ServiceLanguage.English ? "تم الدفع بنجاح" : "Your Payment Was Successful";
        }
    }
}
