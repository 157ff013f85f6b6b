/*
 * Records one push notification for a client. FromResponse builds the row from a FirebaseAdmin
 * SendResponse and the message it answers, and TryExtractBenefitData then copies a benefit id out
 * of that message's data when one is present.
 */
using System;
using FirebaseAdmin.Messaging;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Integration.Notification;

namespace TorroRex.Entities.Database.Models
{
    public class Notification
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public string Token { get; set; }
        public NotificationPurpose Purpose { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string MessageId { get; set; }
        public string Error { get; set; }
        public NotificationStatus Status { get; set; }
        public int? BenefitId { get; set; }
        public DateTime Created { get; set; }

        /// <summary>
        /// Copies only purpose, title, body, message id and error. ClientId, Token, Status,
        /// BenefitId and Created keep their defaults here. A null response or message throws
        /// NullReferenceException, and a null message.Notification leaves Title and Body null.
        /// </summary>
        public static Notification FromResponse(SendResponse response, BasePushNotification message)
        {
            return new Notification
            {
                Purpose = message.Purpose,
                Title = message.Notification?.Title,
                Body = message.Notification?.Body,
                MessageId = response.MessageId ?? string.Empty,
                Error = response.Exception?.Message
            };
        }

        public void TryExtractBenefitData(BasePushNotification message)
        {
            // Sets BenefitId only when the data has a "benefitId" entry that parses as an int, so
            // "42" gives 42. Null data, a missing entry or text such as "abc" leaves BenefitId as
            // it was.
            if (message.Data != null && message.Data.TryGetValue("benefitId", out var benefitId) && int.TryParse(benefitId, out var id))
            {
                BenefitId = id;
            }
        }
    }
}
