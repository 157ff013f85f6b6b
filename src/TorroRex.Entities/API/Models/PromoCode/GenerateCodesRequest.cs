namespace TorroRex.Entities.API.Models.PromoCode
{
    public class GenerateCodesRequest
    {
    }
}
