/*
 * Holds a vacancy's text in English and Arabic: a title, a subtitle, and a title and description
 * each for requirements and for responsibilities. The create request, the update request and the
 * extended DTO all inherit these twelve fields.
 */
namespace TorroRex.Entities.API.Models.CareerVacancyModels
{
    public class CareerVacancyBaseModel
    {
        public string TitleEN { get; set; }
        public string TitleAR { get; set; }
        public string SubtitleEN { get; set; }
        public string SubtitleAR { get; set; }
        public string RequirementsTitleEN { get; set; }
        public string RequirementsTitleAR { get; set; }
        public string RequirementsDescriptionEN { get; set; }
        public string RequirementsDescriptionAR { get; set; }
        public string ResponsibilitiesTitleEN { get; set; }
        public string ResponsibilitiesTitleAR { get; set; }
        public string ResponsibilitiesDescriptionEN { get; set; }
        public string ResponsibilitiesDescriptionAR { get; set; }
    }
}
