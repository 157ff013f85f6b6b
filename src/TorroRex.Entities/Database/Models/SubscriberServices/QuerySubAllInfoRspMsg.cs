namespace TorroRex.Entities.Database.Models.SubscriberServices
{
    public class QuerySubAllInfoRspMsg
    {
        public string Subscriber { get; set; }
    }
}
