/*
 * Outer envelope holding a single QueryCustInfoRspMsg.
 */
namespace TorroRex.Entities.Database.Models.CustomerServices
{
    public class QueryCustomerInformation_Rsp
    {
        public QueryCustInfoRspMsg QueryCustInfoRspMsg { get; set; }
    }
}
