namespace TorroRex.Entities.API.Models.InterestModels
{
    public class ClientInterestsRequest
    {
    }
}
