namespace TorroRex.Entities.Database.Models.XMLResponses.AccountServices
{
    public class AccountDetailsDTO
    {
    }
}
