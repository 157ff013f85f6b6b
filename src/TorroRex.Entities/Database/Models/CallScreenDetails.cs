/*
 * One number that a line blocks, either permanently or between a start and end time on given days.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class CallScreenDetails
    {
        public int Id { get; set; }
        public string Msisdn { get; set; }
        public string BlockedNumber { get; set; }
        public string CountryCode { get; set; }
        public bool IsBlockedPermanently { get; set; }
        /// <summary>
        /// The times and days are stored as strings, so this type does no checking of their format.
        /// </summary>
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string BlockedDays { get; set; }
        public bool IsActive { get; set; }
        public DateTime AddedDate { get; set; }
    }
}
