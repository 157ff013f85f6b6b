/*
 * Ties a note to a client and an order id, with its status, commitment id, reference id, added
 * time and two numbers, ClientMsisdn and MSISDN, kept as separate fields.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class PromissoryNote
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public PromissoryNoteStatus Status { get; set; }

        public string ClientMsisdn { get; set; }

        public string OtoOrderId { get; set; }
        public int CommitmentId { get; set; }
        public string MSISDN { get; set; }
        public string ReferenceId { get; set; }
        public DateTime AddedDate { get; set; }
    }
}
