namespace TorroRex.Entities.API.Models.Absher
{
    public class InitiateAbsherVerificationRequest
    {
    }
}
