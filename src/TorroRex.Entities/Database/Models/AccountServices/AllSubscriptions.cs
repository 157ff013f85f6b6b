namespace TorroRex.Entities.Database.Models.AccountServices
{
    public class AllSubscriptions
    {
    }
}
