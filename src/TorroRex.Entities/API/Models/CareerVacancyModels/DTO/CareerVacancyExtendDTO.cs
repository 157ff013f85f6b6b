/*
 * Presents a stored vacancy with its Id and added date alongside the shared text fields.
 */
using System;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.CareerVacancyModels.DTO
{
    public class CareerVacancyExtendDTO : CareerVacancyBaseModel
    {
        public int Id { get; set; }
        public DateTime AddedDate { get; set; }

        /// <summary>
        /// Copies all twelve inherited text fields one to one. This is the only constructor, so
        /// building this DTO always needs a stored vacancy. A new text field on the base model must
        /// be added here too, or it stays null.
        /// </summary>
        public CareerVacancyExtendDTO(CareerVacancy careerVacancy)
        {
            Id = careerVacancy.Id;
            AddedDate = careerVacancy.AddedDate;
            TitleEN = careerVacancy.TitleEN;
            TitleAR = careerVacancy.TitleAR;
            SubtitleEN = careerVacancy.SubtitleEN;
            SubtitleAR = careerVacancy.SubtitleAR;
            RequirementsTitleEN = careerVacancy.RequirementsTitleEN;
            RequirementsTitleAR = careerVacancy.RequirementsTitleAR;
            RequirementsDescriptionEN = careerVacancy.RequirementsDescriptionEN;
            RequirementsDescriptionAR = careerVacancy.RequirementsDescriptionAR;
            ResponsibilitiesTitleEN = careerVacancy.ResponsibilitiesTitleEN;
            ResponsibilitiesTitleAR = careerVacancy.ResponsibilitiesTitleAR;
            ResponsibilitiesDescriptionEN = careerVacancy.ResponsibilitiesDescriptionEN;
            ResponsibilitiesDescriptionAR = careerVacancy.ResponsibilitiesDescriptionAR;
        }
    }
}
