/*
 * Start and end times that bound a recharge log query.
 */
using System;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class RechargeLogTimePeriod
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
