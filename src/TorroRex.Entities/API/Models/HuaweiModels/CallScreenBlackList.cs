/*
 * One blocked number with its country code, a permanent flag, start and end times as text, and the
 * weekdays it applies to.
 */
using System;
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class CallScreenBlackList
    {
        public string BlockedNumber { get; set; }
        public string CountryCode { get; set; }
        public bool IsBlockedPermanently { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public List<DayOfWeek> BlockedDays { get; set; }
    }
}
