/*
 * Logs one subscription of a client's number to a retention offer, with the segment offer id and
 * the subscription time.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class RetentionOfferSubscriptionLog
    {
        public int Id { get; set; }
        public int clientId { get; set; }
        public string Msisdn { get; set; }
        public DateTime SubscriptionDate { get; set; }
        public string RetentionOfferId { get; set; }
        public string SegmentOfferId { get; set; }
    }
}
