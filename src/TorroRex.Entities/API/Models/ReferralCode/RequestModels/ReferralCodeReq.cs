namespace TorroRex.Entities.API.Models.ReferralCode.RequestModels
{
    public class ReferralCodeReq
    {
    }
}
