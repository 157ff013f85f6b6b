/*
 * Kinds of object Id, a subscriber Id or a service number, with explicit values 1 and 4.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels.Common
{
    public enum ObjectIdType
    {
        SubscriberId = 1,
        ServiceNbr = 4
    }
}
