namespace TorroRex.Entities.API.Models.ReferralCode.ResponseModels
{
    public class LineTerminationReasonDto
    {
    }
}
