/*
 * Step log for linking a junior number to a parent number, with both client ids, flow status and
 * step, an optional order, offer ids, shared benefit data and dates. OtoOrderId has only a setter
 * and writes into OrderId, so the order is always read back through OrderId.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class JuniorBlueLog
    {
        public int Id { get; set; }
        public string JuniorMsisdn { get; set; }
        public string ParentMsisdn { get; set; }
        public TorroRex.Entities.Enums.BlueFlowStatus Status { get; set; }

        public int JuniorClienId { get; set; }

        public TorroRex.Entities.Enums.BlueAccountStep Step { get; set; }

        /// <summary>
        /// An int written through OtoOrderId always leaves this non-null.
        /// </summary>
        public int? OrderId { get; set; }

        public DateTime? ModifyDate { get; set; }

        public DateTime? CreationDate { get; set; }
        public int ParentClienId { get; set; }
        public string NewOfferId { get; set; }
        public string OldOfferId { get; set; }
        public string SahredBenfitId { get; set; }
        public string SahredBenfitValue { get; set; }

        // The order is kept as OrderId.
        public int OtoOrderId { set => OrderId = value; }
    }
}
