namespace TorroRex.Entities.API.Models.PlanModels
{
    public class SecondaryPlanGridView
    {
    }
}
