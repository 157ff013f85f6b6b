namespace TorroRex.Entities.API.Models.BlacklistedNationalIDModels
{
    public class CreateBlacklistedNationalIDRequest
    {
    }
}
