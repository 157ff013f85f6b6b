/*
 * Envelope holding the relation response message.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BlueServices
{
    public class RscRelation_Rsp
    {
        public RscRelationRspMsg RscRelationRspMsg { get; set; }
    }
}
