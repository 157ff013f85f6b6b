/*
 * Holds the text for a benefit email in English and Arabic: an intro, then a title and a
 * description for its instructions.
 */
namespace TorroRex.Entities.API.Models.BenefitModels
{
    public class BenefitEmailView
    {
        public string IntroEN { get; set; }
        public string IntroAR { get; set; }
        public string InstructionTitleEN { get; set; }
        public string InstructionTitleAR { get; set; }
        public string InstructionDescriptionEN { get; set; }
        public string InstructionDescriptionAR { get; set; }
    }
}
