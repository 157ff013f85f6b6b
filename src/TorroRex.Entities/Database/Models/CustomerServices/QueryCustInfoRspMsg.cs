namespace TorroRex.Entities.Database.Models.CustomerServices
{
    public class QueryCustInfoRspMsg
    {
    }
}
