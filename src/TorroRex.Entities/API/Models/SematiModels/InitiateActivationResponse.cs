namespace TorroRex.Entities.API.Models.SematiModels
{
    public class InitiateActivationResponse
    {
    }
}
