/*
 * A push notification: its purpose, a title and body, and a map of string data.
 */
using System.Collections.Generic;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Integration.Notification
{
    public class BasePushNotification
    {
        public NotificationPurpose Purpose { get; set; }
        public NotificationBody Notification { get; set; }
        public Dictionary<string, string> Data { get; set; }

        /// <summary>
        /// Sets the purpose to NewBenefit and keeps the given body and dictionary by reference.
        /// </summary>
        public static BasePushNotification NewBenefitNotification(NotificationBody body, Dictionary<string, string> data)
        {
            return new BasePushNotification
            {
                Purpose = NotificationPurpose.NewBenefit,
                Notification = body,
                Data = data
            };
        }
    }
}
