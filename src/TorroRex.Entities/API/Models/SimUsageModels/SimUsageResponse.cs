/*
 * Reports a number's usage as data totals in gigabytes, plus call and SMS totals split into local,
 * international and roaming categories.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.SimUsageModels
{
    public class SimUsageResponse
    {
        public string MSISDN { get; set; }
        public IndividualServiceMsisdnType MsisdnType { get; set; }
        /// <summary>
        /// Every nested object is created up front, so a fresh response can be filled in without
        /// null checks, down to each category's log.
        /// </summary>
        public DataUsage Data { get; set; } = new DataUsage();
        public CategorizedUsage Calls { get; set; } = new CategorizedUsage();
        public CategorizedUsage SMS { get; set; } = new CategorizedUsage();

        public class DataUsage
        {
            public string FairUsagePolicy { get; set; }
            public double LocalUsageInGB { get; set; }
            public double RoamingUsageInGB { get; set; }
            public double SocialMediaUsageInGB { get; set; }
            public double TotalUsageInGB { get; set; }
        }

        /// <summary>
        /// Calls and SMS share this type. TotalUsage sits beside the per-category totals and is not
        /// computed from them here.
        /// </summary>
        public class CategorizedUsage
        {
            public double TotalUsage { get; set; }
            public UsageCategory Local { get; set; } = new UsageCategory();
            public UsageCategory International { get; set; } = new UsageCategory();
            public UsageCategory Roaming { get; set; } = new UsageCategory();
        }
    }
}
