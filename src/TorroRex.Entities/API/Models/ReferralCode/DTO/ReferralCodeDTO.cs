namespace TorroRex.Entities.API.Models.ReferralCode.DTO
{
    public class ReferralCodeDTO
    {
    }
}
