/*
 * Logs one action on a client's number, with an action type and a register type from their enums,
 * an external id, the old and new offer ids, an IsActive flag and the time the row was added.
 */
using TorroRex.Entities.Enums;
using System;

namespace TorroRex.Entities.Database.Models
{
    public class PrirenoCustomerLog
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public string Msisdn { get; set; }
        public long ExternalId { get; set; }
        public TorroRex.Entities.Enums.PrirenoActionType ActionType { get; set; }
        public TorroRex.Entities.Enums.PrirenoRegisterType RegisterType { get; set; }
        public string NewOfferId { get; set; }
        public string OldOfferId { get; set; }
        public bool IsActive { get; set; }
        public DateTime AddedDate { get; set; }
    }
}
