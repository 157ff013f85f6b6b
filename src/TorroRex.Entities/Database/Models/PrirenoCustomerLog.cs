using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class PrirenoCustomerLog
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public string Msisdn { get; set; }
        public int ExternalId { get; set; }
        public bool IsActive { get; set; }
        public PrirenoActionType ActionType { get; set; }
        public PrirenoRegisterType RegisterType { get; set; }
        public string NewOfferId { get; set; }
        public string OldOfferId { get; set; }
        public DateTime AddedDate { get; set; }
    }
}
