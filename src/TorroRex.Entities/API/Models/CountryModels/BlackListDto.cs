/*
 * Copies a call-screening entry (blocked number, country code, permanence flag, time window, days
 * and active flag) into a transfer object.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.CountryModels
{
    public class BlackListDto
    {
        public int Id { get; set; }
        public string BlockedNumber { get; set; }
        public string CountryCode { get; set; }
        public bool IsBlockedPermanently { get; set; }
        /// <summary>
        /// StartTime, EndTime and BlockedDays stay strings exactly as stored; nothing here parses
        /// or checks them.
        /// </summary>
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string BlockedDays { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// Copies each field directly; a null details argument throws.
        /// </summary>
        public BlackListDto(CallScreenDetails details)
        {
            Id = details.Id;
            BlockedNumber = details.BlockedNumber;
            CountryCode = details.CountryCode;
            IsBlockedPermanently = details.IsBlockedPermanently;
            StartTime = details.StartTime;
            EndTime = details.EndTime;
            BlockedDays = details.BlockedDays;
            IsActive = details.IsActive;
        }
    }
}
