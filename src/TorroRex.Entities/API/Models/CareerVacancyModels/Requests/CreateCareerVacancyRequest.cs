/*
 * Creates a vacancy from the shared text fields only, with no Id.
 */
namespace TorroRex.Entities.API.Models.CareerVacancyModels.Requests
{
    public class CreateCareerVacancyRequest : CareerVacancyBaseModel
    {
    }
}
