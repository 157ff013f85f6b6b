/*
 * Single-language FAQ entry for mobile, built empty or from a FAQ entity in a chosen language.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.FAQModels.Mobile
{
    public class FAQMobile
    {
        public string Question { get; set; }
        public string Answer { get; set; }
        public int Id { get; set; }
        public int? FAQTagId { get; set; }
        public bool TopXIndicator { get; set; }

        public FAQMobile()
        {
        }

        public FAQMobile(FAQ e, ServiceLanguage language)
        {
            // Arabic picks the AR question and answer; every other language falls back to English.
            Question = language == ServiceLanguage.Arabic ? e.QuestionAR : e.QuestionEN;
            Answer = language == ServiceLanguage.Arabic ? e.AnswerAR : e.AnswerEN;
            // Id, tag id and TopXIndicator copy over unchanged; Status is not carried.
            Id = e.Id;
            FAQTagId = e.FAQTagId;
            TopXIndicator = e.TopXIndicator;
        }
    }
}
