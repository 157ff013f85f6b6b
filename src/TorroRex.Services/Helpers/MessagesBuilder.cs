/*
 * Assembles a PrimaryPlansResponse around a list of plans, attaching an offer message, disclaimer
 * text and the lowest prices for prepaid, postpaid and data plans. English and Arabic message
 * texts sit beside a helper that chooses between two texts by ServiceLanguage.
 */
using TorroRex.Entities.API.Models.PlanModels.Base;
using TorroRex.Entities.Enums;
using TorroRex.Entities.API.Models.PlanModels.Mobile;
using System.Collections.Generic;

namespace TorroRex.Services.Helpers
{
    public static class MessagesBuilder
    {
        private static readonly string DISCLAIMER_MESSAGE
            = "All offers are valid for 1 year.";
        private static readonly string OFFER_MESSAGE_TITLE
            = "A special offer for eSIM";
        private static readonly string OFFER_MESSAGE_SUBTITLE
            = $"Get the plans at discounted prices.";

        private static readonly string DISCLAIMER_MESSAGE_AR
            = "جميع العروض صالحة لمدة عام.";
        private static readonly string OFFER_MESSAGE_TITLE_AR
            = "عرض خاص للشريحة الإلكترونية";
        private static readonly string OFFER_MESSAGE_SUBTITLE_AR
            = $"احصل على الباقات بأسعار مخفضة.";

        public static PrimaryPlansResponse BuildPrimaryPlansResponse(
            List<PrimaryPlanMobile> plans,
            ServiceLanguage language = ServiceLanguage.English,
            decimal? prepaidLowestPrice = 0,
            decimal? postpaidLowsetPrice = 0,
            decimal? dataPlansLowsetPrice = 0)
        {
            // The plan list goes into the response constructor, and the other fields are set
            // afterwards.
            var response = new PrimaryPlansResponse(plans);

            var offerMessage = new OfferMessage
            {
                Title = "",
                SubTitle = ""
            };

            response.DisclaimerMSG = "";
            response.OfferMessage = offerMessage;

            // Prices are copied through as given, so a null argument stays null. A caller that
            // omits them gets 0 for each of the three.
            response.PrepaidLowestPrice = prepaidLowestPrice;
            response.PostpaidLowestPrice = postpaidLowsetPrice;
            response.DataPlansLowsetPrice = dataPlansLowsetPrice;

            return response;
        }

        private static string GetByLanguage(
            string textEn,
            string textAr,
            ServiceLanguage language = ServiceLanguage.English)
        {
            // Arabic returns the Arabic text. English and any other enum value fall back to the
            // English text.
            var message = language switch
            {
                ServiceLanguage.English => textEn,
                ServiceLanguage.Arabic => textAr,
                _ => textEn,
            };
            return message;
        }
    }
}
