using System;

namespace TorroRex.Entities.Database.Models
{
    public class RecurringPayment
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public decimal Amount { get; set; }
    }
}
