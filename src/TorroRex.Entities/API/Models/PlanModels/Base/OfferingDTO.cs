namespace TorroRex.Entities.API.Models.PlanModels.Base
{
    public class OfferingDTO
    {
    }
}
