namespace TorroRex.Entities.API.Models.PromoCode
{
    public class AddPoolPlanRequest
    {
    }
}
