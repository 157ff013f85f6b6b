/*
 * Holds a shared comparer that keys benefit push-notification views on ClientId, so views with the
 * same ClientId count as equal.
 */
using TorroRex.Common.Comparers;
using TorroRex.Entities.API.Models.BenefitModels;
using System.Collections.Generic;

namespace TorroRex.Services.Comparers
{
    public static class BenefitNotificationComparer
    {
        /// <summary>
        /// Only ClientId goes into the key, so views that differ in other fields still count as
        /// equal.
        /// </summary>
        public static readonly IEqualityComparer<BenefitPushNotificationView> ClientIdComparer = new CustomEqualityComparer<BenefitPushNotificationView>(a => new { a.ClientId });
    }
}
