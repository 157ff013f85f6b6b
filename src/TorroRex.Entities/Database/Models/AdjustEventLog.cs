/*
 * Records one analytics event for a client and order, with optional revenue, a parameters string
 * and device ids.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class AdjustEventLog
    {
        public int Id { get; set; }
        public string Event { get; set; }
        public int ClientId { get; set; }
        public int OrderId { get; set; }
        public string Msisdn { get; set; }
        public decimal? Revenue { get; set; }
        public string Parameters { get; set; }
        public DeviceType? DeviceType { get; set; }
        public string DeviceAdsId { get; set; }
        public string DeviceId { get; set; }
        public bool IsDataResidency { get; set; }
        /// <summary>
        /// IsPending and IsSubmitted are separate flags, and SubmissionDate stays null until
        /// something sets it.
        /// </summary>
        public bool IsPending { get; set; }
        public bool IsSubmitted { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime? SubmissionDate { get; set; }
    }
}
