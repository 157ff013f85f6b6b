/*
 * Carries the edited values of one FAQ entry, picked by Id: the question and answer in English and
 * Arabic, a tag Id that may be null, and two flags.
 */
namespace TorroRex.Entities.API.Models.FAQModels.Mobile
{
    public class UpdateFAQRequest
    {
        public int Id { get; set; }
        public string QuestionEN { get; set; }
        public string QuestionAR { get; set; }
        public string AnswerEN { get; set; }
        public string AnswerAR { get; set; }
        public int? FAQTagId { get; set; }
        public bool Status { get; set; }
        public bool TopXIndicator { get; set; }
    }
}
