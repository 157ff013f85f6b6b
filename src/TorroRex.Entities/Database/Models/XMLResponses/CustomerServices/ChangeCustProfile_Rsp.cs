/*
 * Envelope holding the customer profile change response message.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.CustomerServices
{
    public class ChangeCustProfile_Rsp
    {
        public ChangeCustProfileRspMsg ChangeCustProfileRspMsg { get; set; }
    }
}
