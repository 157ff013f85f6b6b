/*
 * Logs one referral code event: the owning client and number, the RefferalCode and offer used, its
 * status and order, and the referred client. The referred client's id is nullable, and the log
 * also keeps that client's discount, price and bonus balance.
 */
using TorroRex.Entities.Enums;
using System;

namespace TorroRex.Entities.Database.Models
{
    public class ReferralCodeLog
    {
        public int Id { get; set; }
        public DateTime AddedDate { get; set; }
        public int ClientId { get; set; }
        public string Msisdn { get; set; }
        public string RefferalCode { get; set; }
        public string OfferId { get; set; }
        public ReferralCodeStatus Status { get; set; }
        public int OrderId { get; set; }
        public int? ReferredClientId { get; set; }
        public string ReferredClientMsisdn { get; set; }
        public decimal ReferredDiscountAmount { get; set; }
        public decimal ReferredPrice { get; set; }
        public decimal BonusBalance { get; set; }
    }
}
