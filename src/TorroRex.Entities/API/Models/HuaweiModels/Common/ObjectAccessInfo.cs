/*
 * Points at a subscriber object by an Id, together with the kind of Id it is.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels.Common
{
    public class ObjectAccessInfo
    {
        public ObjectIdType ObjectIdType { get; set; }
        public string ObjectId { get; set; }
    }
}
