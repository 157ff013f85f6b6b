/*
 * Envelope holding the FNF group response message.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BlueServices
{
    public class FNFGroup_Rsp
    {
        public FNFGroupRspMsg FNFGroupRspMsg { get; set; }
    }
}
