/*
 * Builds the order confirmation for a shop purchase paid in GigaCoin. GetContent writes a
 * bilingual thank-you with the order number and a fixed delivery window, and renders one HTML
 * table row per purchased item. It then fills the TEMPLATE_C base content with that text, the
 * HTML-encoded delivery address, the item rows and the rounded total. Subject returns the matching
 * title.
 */
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.Enums;
using System;
using System.Net;
using System.Text;

namespace TorroRex.Services.Strategies.Email
{
    public class ShopOrderSummaryEmailStrategy : BaseEmailStrategy<ShopOrderSummaryEmailData>
    {
        public ShopOrderSummaryEmailStrategy(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        public override string GetContent(ServiceLanguage language, ShopOrderSummaryEmailData emailData)
        {
            var content = GetBaseContent(language, emailData, TEMPLATE_C);
            // The delivery window is fixed text, the same for every order, and appears in both
            // languages.
            var dayRange = "2 - 4";
            var contentMiddleText = language == ServiceLanguage.English
                ? string.Format($@"Thank you for your purchase! 
                    Your order number <span><font color=""DB0A40"">{emailData.OrderId}</font></span> has been successfully placed and is currently being processed. 
                    It will be delivered to you within {dayRange} days.")
                : string.Format($"تم تقديم طلبك رقم {emailData.OrderId} بنجاح ونعمل عليه حالياً. سيتم توصيله إليك في غضون {dayRange} يوم. نشكرك لطلبك من ريد بٌل موبايل");
            StringBuilder purchaseStringBuilder = new();
            // Items are numbered from 1 by the post-increment inside the row template; for three
            // purchases the rows read #1, #2 and #3.
            int index = 1;
            // An empty purchase list leaves the builder empty, so the {orderSummary} slot is
            // replaced with nothing.
            foreach (var purchaseDetail in emailData.PurchasesDetails)
            {
                // Each row shows the cover photo, item number, quantity, title and subtotal, with
                // the GigaCoin label under the price; the row markup is the same in both
                // languages.
                var str = string.Format(
                $@"
                <tr>
                    <td class=""events-table-with-hr"">
                        <table cellspacing=""15"" align=""center"">
                            <tr>
                                <td>
                                    <img src=""{purchaseDetail.CoverPhotoUrl}"" width=""60""
                                         height=""60"">
                                </td>
                                <td>
                                    <table cellspacing=""0"" width=""455"">
                                        <tr>
                                            <td><font color=""#333333"">#{index++}</font></td>
                                            <td align=""right""><font color=""#333333"">Qty {purchaseDetail.Quantity}</font></td>
                                        </tr>
                                        <tr>
                                            <td class=""f15""><font color=""#333333"">{purchaseDetail.Title}</font></td>
                                            <td class=""f15"" align=""right""><font color=""#333333"">{purchaseDetail.SubTotalPrice}</font></td>
                                        </tr>
                                        <tr>
                                            <td></td>
                                            <td class=""f14"" align=""right""><font color=""#333333"">GigaCoin</font></td>
                                        </tr>
                                    </table>
                                </td>
                            </tr>
                        </table>
                    </td>
                </tr>");
                purchaseStringBuilder.Append(str);
            }
            content = content.Replace("{contentText}", contentMiddleText);
            // The four address parts are HTML-encoded before they enter the markup.
            content = content.Replace("{addressText}", WebUtility.HtmlEncode(emailData.Customer.Address));
            content = content.Replace("{districtText}", WebUtility.HtmlEncode(emailData.Customer.District));
            content = content.Replace("{cityText}", WebUtility.HtmlEncode(emailData.Customer.City));
            content = content.Replace("{postCodeText}", WebUtility.HtmlEncode(emailData.Customer.ZipCode));
            content = content.Replace("{orderSummary}", purchaseStringBuilder.ToString());
            content = content.Replace("{totalTitle}", language == ServiceLanguage.English ? "Total" : "المجموع");
            // Math.Round with no mode rounds a midpoint to the even digit, so a total of 10.125
            // shows as 10.12 GigaCoin.
            content = content.Replace("{totalValue}", string.Format($"{Math.Round(emailData.TotalAmount, 2)} GigaCoin"));

            return content;
        }

        public override string Subject(ServiceLanguage language, ShopOrderSummaryEmailData emailData)
        {
            // Every language other than English gets the Arabic subject.
            return language != ServiceLanguage.English ? "تم استلام طلبك" : "Your Order Has Been Placed";
        }
    }
}
