/*
 * Bilingual FAQ entry with both language versions of question and answer, an optional tag id, a
 * status flag and the TopXIndicator flag. It is built empty or copied field by field from a FAQ
 * entity.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.FAQModels.Mobile
{
    public class FAQDTO
    {
        public int Id { get; set; }
        public string QuestionEN { get; set; }
        public string QuestionAR { get; set; }
        public string AnswerEN { get; set; }
        public string AnswerAR { get; set; }
        public int? FAQTagId { get; set; }
        public bool Status { get; set; }
        public bool TopXIndicator { get; set; }

        public FAQDTO()
        {
        }

        /// <summary>
        /// A null entity throws on the first field read.
        /// </summary>
        public FAQDTO(FAQ e)
        {
            Id = e.Id;
            QuestionEN = e.QuestionEN;
            QuestionAR = e.QuestionAR;
            AnswerEN = e.AnswerEN;
            AnswerAR = e.AnswerAR;
            FAQTagId = e.FAQTagId;
            Status = e.Status;
            TopXIndicator = e.TopXIndicator;
        }
    }
}
