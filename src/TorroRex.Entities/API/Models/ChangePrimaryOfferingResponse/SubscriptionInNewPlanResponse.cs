namespace TorroRex.Entities.API.Models.ChangePrimaryOfferingResponse
{
    public class SubscriptionInNewPlanResponse
    {
    }
}
