/*
 * Holds a time window as a start and end DateTime, set together by the constructor, which does not
 * check their order.
 */
using System;

namespace TorroRex.Entities.API.Models.OTOModels.ResponseModels
{
    public class TimeSlotDTO
    {
        public DateTime FromTime { get; set; }
        public DateTime ToTime { get; set; }

        public TimeSlotDTO(DateTime fromTime, DateTime toTime)
        {
            FromTime = fromTime;
            ToTime = toTime;
        }
    }
}
