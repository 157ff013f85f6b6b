/*
 * Customer-info response message, which adds a Customer to the fields of BaseResponseMessage.
 */
namespace TorroRex.Entities.Database.Models.CustomerServices
{
    public class QueryCustInfoRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public CustInfoCustomer Customer { get; set; }
    }
}
