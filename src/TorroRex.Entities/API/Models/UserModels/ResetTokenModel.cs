namespace TorroRex.Entities.API.Models.UserModels
{
    public class ResetTokenModel
    {
    }
}
