using TorroRex.Entities.Database.Models.OfferingServices;
using System;

namespace TorroRex.Entities.Database.Models
{
    public class PostpondedCreditLimit
    {
        public int Id { get; set; }
        public string Msisdn { get; set; }
        public decimal NewCreditLimit { get; set; }
        public PostpondedCreditLimitStatus Status { get; set; }
        public DateTime ReadyDate { get; set; }
    }
}
