namespace TorroRex.Entities.API.Models.BlacklistedNationalIDModels
{
    public class UpdateBlacklistedNationalIDRequest
    {
    }
}
