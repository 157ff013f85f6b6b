/*
 * Pairs a record's Id with a flag saying whether it is enabled.
 */
namespace TorroRex.Entities.Database.Models
{
    public class UpdateRecurringPaymentStatus
    {
        public int Id { get; set; }
        public bool IsEnabled { get; set; }
    }
}
