/*
 * Envelope holding the relation delete response message.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BlueServices
{
    public class DeleteRscRelation_Rsp
    {
        public DeleteRscRelationRspMsg DeleteRscRelationRspMsg { get; set; }
    }
}
