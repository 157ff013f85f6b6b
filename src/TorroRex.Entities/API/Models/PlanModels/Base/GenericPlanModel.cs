/*
 * Gives primary and secondary plans one shape for display: id, price, and the English and Arabic
 * texts for display name, all data, social data, on-net, off-net and international voice, SMS and
 * GigaCoins. Two constructors copy the same eighteen fields, one from PrimaryPlan and one from
 * SecondaryPlan, so the result looks the same whichever plan kind it came from. Any other field of
 * either plan type is dropped here.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.PlanModels.Base
{
    public class GenericPlanModel
    {
        public int Id { get; set; }
        public decimal Price { get; set; }
        public string DisplayNameEN { get; set; }
        public string DisplayNameAR { get; set; }
        public string DataAllEN { get; set; }
        public string DataAllAR { get; set; }
        public string DataSocialEN { get; set; }
        public string DataSocialAR { get; set; }
        public string VoiceOnNetEN { get; set; }
        public string VoiceOnNetAR { get; set; }
        public string VoiceOffNetEN { get; set; }
        public string VoiceOffNetAR { get; set; }
        public string SMSAmountEN { get; set; }
        public string SMSAmountAR { get; set; }
        public string GigaCoinsEN { get; set; }
        public string GigaCoinsAR { get; set; }
        public string VoiceInternationalEN { get; set; }
        public string VoiceInternationalAR { get; set; }

        /// <summary>
        /// Copies each field one to one and keeps both languages side by side, so no language
        /// choice happens in this model.
        /// </summary>
        public GenericPlanModel(PrimaryPlan plan)
        {
            Id = plan.Id;
            Price = plan.Price;
            DisplayNameEN = plan.DisplayNameEN;
            DisplayNameAR = plan.DisplayNameAR;
            DataAllEN = plan.DataAllEN;
            DataAllAR = plan.DataAllAR;
            DataSocialEN = plan.DataSocialEN;
            DataSocialAR = plan.DataSocialAR;
            VoiceOnNetEN = plan.VoiceOnNetEN;
            VoiceOnNetAR = plan.VoiceOnNetAR;
            VoiceOffNetEN = plan.VoiceOffNetEN;
            VoiceOffNetAR = plan.VoiceOffNetAR;
            SMSAmountEN = plan.SMSAmountEN;
            SMSAmountAR = plan.SMSAmountAR;
            GigaCoinsEN = plan.GigaCoinsEN;
            GigaCoinsAR = plan.GigaCoinsAR;
            VoiceInternationalEN = plan.VoiceInternationalEN;
            VoiceInternationalAR = plan.VoiceInternationalAR;
        }

        /// <summary>
        /// Mirrors the PrimaryPlan constructor line for line; a field added to this model must be
        /// copied in both constructors, or it stays null or zero for one plan kind while the other
        /// fills it.
        /// </summary>
        public GenericPlanModel(SecondaryPlan plan)
        {
            Id = plan.Id;
            Price = plan.Price;
            DisplayNameEN = plan.DisplayNameEN;
            DisplayNameAR = plan.DisplayNameAR;
            DataAllEN = plan.DataAllEN;
            DataAllAR = plan.DataAllAR;
            DataSocialEN = plan.DataSocialEN;
            DataSocialAR = plan.DataSocialAR;
            VoiceOnNetEN = plan.VoiceOnNetEN;
            VoiceOnNetAR = plan.VoiceOnNetAR;
            VoiceOffNetEN = plan.VoiceOffNetEN;
            VoiceOffNetAR = plan.VoiceOffNetAR;
            SMSAmountEN = plan.SMSAmountEN;
            SMSAmountAR = plan.SMSAmountAR;
            GigaCoinsEN = plan.GigaCoinsEN;
            GigaCoinsAR = plan.GigaCoinsAR;
            VoiceInternationalEN = plan.VoiceInternationalEN;
            VoiceInternationalAR = plan.VoiceInternationalAR;
        }
    }
}
