namespace TorroRex.Entities.API.Models.EsimInformation
{
    public class VerifyPasswordResetModel
    {
    }
}
