/*
 * Relation reply that declares its own result header, with a numeric code, on the empty BCS base.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.BlueServices
{
    public class RscRelationRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseBCSResponseMessage
    {
        public TorroRex.Entities.Database.Models.XMLResponses.Common.ResultHeader ResultHeader { get; set; }
    }
}
