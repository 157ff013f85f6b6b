/*
 * Builds the confirmation sent after a client redeems a benefit. GetContent takes the TEMPLATE_B
 * base content and fills four slots from the English or Arabic fields of the benefit: its title,
 * its description, a thank-you message and a header image. Send overrides the base to mail only
 * the client's own address, and the English subject names the promo code.
 */
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.Enums;
using System;
using System.Threading.Tasks;

namespace TorroRex.Services.Strategies.Email
{
    public class RedeemBenefitEmailStrategy : BaseEmailStrategy<RedeemBenefitEmailData>
    {
        public RedeemBenefitEmailStrategy(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override string GetContent(ServiceLanguage language, RedeemBenefitEmailData emailData)
        {
            string benefitTitle = "";
            string benefitDescription = "";
            string contentMiddleText = "";
            string content = GetBaseContent(language, emailData, TEMPLATE_B);

            if (language == ServiceLanguage.English)
            {
                benefitTitle = emailData.Benefit.NameEN;
                benefitDescription = emailData.Benefit.DescriptionEN;
                contentMiddleText = string.Format($"Thank you for booking your spot for {emailData.Benefit.NameEN}. We will soon get in touch with you on how you can take part in this thrilling experience!");
            }
            else
            {
                benefitTitle = emailData.Benefit.NameAR;
                benefitDescription = emailData.Benefit.DescriptionAR;
                contentMiddleText = string.Format($"شكراً لحجزك مقعد في {emailData.Benefit.NameAR}،  راح نتواصل معاك قريباً ونشرحلك طريقة المشاركة  بهذي التجربة الرهيبة ! \nخليك قريب .");
            }

            content = content.Replace("{benefitTitle}", benefitTitle);
            content = content.Replace("{benefitDescription}", benefitDescription);
            content = content.Replace("{contentText}", contentMiddleText);
            // When no header image URL is given, a default image path is resolved against
            // _baseUri; the leading slash makes it replace any path the base URI has, keeping only
            // its scheme and host.
            content = content.Replace("{discountImg}", emailData.BenefitHeaderImageUrl ?? new Uri(_baseUri, $"/wwwroot/Images/discount.jpg").ToString());

            return content;
        }

        public override async Task Send(ServiceLanguage language, RedeemBenefitEmailData emailData)
        {
            // Passes a one-element recipient list, the client's Email, to the base overload that
            // takes explicit recipients.
            await Send(language, emailData, new[] { emailData.Client.Email });
        }

        public override string Subject(ServiceLanguage language, RedeemBenefitEmailData emailData)
        {
            return language != ServiceLanguage.English ? "تم إضافة رمز القسيمة بنجاح" : $"{ emailData.RedeemedBenefit.PromoCode} was redeemed successfully";
        }
    }
}
