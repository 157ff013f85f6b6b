namespace TorroRex.Entities.API.Models.CareerVacancyModels.DTO
{
    public class CareerVacancyExtendDTO
    {
    }
}
