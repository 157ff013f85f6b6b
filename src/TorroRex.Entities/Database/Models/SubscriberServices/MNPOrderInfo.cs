/*
 * Holds an MNP order's status as a plain integer code.
 */
namespace TorroRex.Entities.Database.Models.SubscriberServices
{
    public class MNPOrderInfo
    {
        public int MNPStatus { get; set; }
    }
}
