namespace TorroRex.Entities.API.Models.PlanModels.Mobile
{
    public class PrimaryPlanMobile
    {
    }
}
