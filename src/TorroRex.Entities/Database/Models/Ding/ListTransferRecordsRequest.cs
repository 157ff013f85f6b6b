/*
 * Lists transfer records by DistributorRef, with Take as the count.
 */
namespace TorroRex.Entities.Database.Models.Ding
{
    public class ListTransferRecordsRequest
    {
        public string DistributorRef { get; set; }
        public int Take { get; set; }
    }
}
