/*
 * Referral-code record tying a number to its client and MSISDN ids, with a discount percentage,
 * offer ids and an optional plan id.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class ClientReferralCodeInfo
    {
        public int Id { get; set; }
        public string Msisdn { get; set; }
        public int DiscountPercentage { get; set; }
        public string DiscountOfferId { get; set; }
        public string PrimaryOfferingId { get; set; }
        public DateTime AddedDate { get; set; }
        public int ClientId { get; set; }
        public int MsisdnId { get; set; }
        public int? PrimaryPlanId { get; set; }
    }
}
