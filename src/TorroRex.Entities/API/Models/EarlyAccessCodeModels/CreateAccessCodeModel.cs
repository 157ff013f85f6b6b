namespace TorroRex.Entities.API.Models.EarlyAccessCodeModels
{
    public class CreateAccessCodeModel
    {
    }
}
