/*
 * Holds the shared vacancy text plus the Id of the vacancy to change.
 */
namespace TorroRex.Entities.API.Models.CareerVacancyModels.Requests
{
    public class UpdateCareerVacancyRequest : CareerVacancyBaseModel
    {
        public int Id { get; set; }
    }
}
