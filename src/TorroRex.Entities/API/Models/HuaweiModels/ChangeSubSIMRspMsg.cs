/*
 * Base response message plus the order Id that the SIM change returns.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class ChangeSubSIMRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public string OrderId { get; set; }
    }
}
