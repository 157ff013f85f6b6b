/*
 * Sends push notifications about a newly created benefit through Firebase Cloud Messaging and
 * stores a record of each delivery attempt. PushNewlyCreatedBenefitNotification loads the
 * benefit's notification view and builds one shared data payload. It then sends an English message
 * and an Arabic message in turn, each to the view rows of its own language.
 * SendMulticastChunkedAsync drops rows without a token and splits the rest into batches.
 * SendMulticastAsync sends each batch as one multicast and turns every per-token response into a
 * Notification saved through the notification repository.
 */
using FirebaseAdmin.Messaging;
using Newtonsoft.Json.Linq;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Integration.Notification;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Services.Comparers;
using Firebase.Database;
using Firebase.Database.Query;
using static Newtonsoft.Json.JsonConvert;
using Notification = TorroRex.Entities.Database.Models.Notification;

namespace TorroRex.Services.Services
{
    public class NotificationService : BaseService, INotificationService
    {
        private const string SPECIAL_OFFER_NOTIFICATION_TITLE = "SPECIAL_OFFER_NOTIFICATION_TITLE";
        private const string FIREBASE_SPECIAL_OFFER_TITLE_KEY = "special_offer_title";
        private const string FIREBASE_RESPONSE_MESSAGE_PREFIX = "projects/your-firebase-project-id/messages/";
        private const int NOTIFICATION_LIFESPAN_DAYS = 182;
        /// <summary>
        /// Upper bound on tokens per multicast call. For example, 250 tokens go out as batches of
        /// 100, 100 and 50.
        /// </summary>
        private const int MAX_MULTICAST_SEND_CHUNK_SIZE = 100;
        
        private readonly TimeSpan BENEFIT_EVENT_REMINDER_TIME_IN_ADVANCE = new(
            0, 24, 0, 0);
        private readonly TimeSpan BENEFIT_EVENT_REMINDER_CHECK_INTERVAL = new(
            0, 0, 5, 0);

        private readonly INotificationRepository _notificationRepository;
        private readonly ISessionTokenRepository _sessionTokenRepository;
        private readonly IBenefitRepository _benefitRepository;
        private readonly IClientRepository _clientRepository;
        private readonly IRedisStore _redisStore;
        private readonly FirebaseClient _firebaseClient;

        /// <summary>
        /// Only the four repositories are resolved from the service provider here; the other fields
        /// are not set in this constructor.
        /// </summary>
        public NotificationService(IServiceProvider services) : base(services)
        {
            _notificationRepository = services.GetNotificationRepository();
            _sessionTokenRepository = services.GetSessionTokenRepository();
            _benefitRepository = services.GetBenefitRepository();
            _clientRepository = services.GetClientRepository();
        }

        /// <summary>
        /// First() throws if the view returns no rows for benefitId, so a benefit with no rows
        /// fails before anything is sent.
        /// </summary>
        public async Task PushNewlyCreatedBenefitNotification(int benefitId, int? userId)
        {
            var benefitNotificationData = await _benefitRepository.GetBenefitNotificationView(benefitId);

            // The same payload goes to both languages, so benefitName always carries the English
            // name, even in the Arabic message.
            var customData = new Dictionary<string, string>
            {
                { "benefitName", benefitNotificationData.First().NameEN },
                { "benefitId", benefitId.ToString() },
                { "type", NotificationPurpose.NewBenefit.ToString().ToFirstLowerCase() }
            };

            // The languages are sent one after the other, and a failure in the English send stops
            // the Arabic send.
            await SendEnglishNewlyCreatedBenefit(benefitNotificationData, customData, userId);
            await SendArabicNewlyCreatedBenefit(benefitNotificationData, customData, userId);
        }

        private async Task<IEnumerable<Notification>> SendMulticastAsync(BasePushNotification message,
            Dictionary<int, string> notificationTokens, int? userId)
        {
            var firebaseMessage = new MulticastMessage
            {
                Tokens = notificationTokens.Values.ToList(),
                Data = message.Data,
                Notification = new FirebaseAdmin.Messaging.Notification
                {
                    Body = message.Notification.Body,
                    Title = message.Notification.Title
                }
            };

            // Firebase returns one response per token, in the order the tokens were given.
            var fbResults = (await FirebaseMessaging.DefaultInstance.SendMulticastAsync(firebaseMessage)).Responses;

            var tasks = new List<Notification>();
            
            // Index i pairs the i-th response with the i-th dictionary entry. This holds because
            // Tokens was built from the same dictionary's Values, which enumerate in the same
            // order as its entries.
            for (var i = 0; i < notificationTokens.Count(); i++)
            {
                var fbResult = fbResults.ElementAt(i);
                var notification = Notification.FromResponse(fbResult, message);
                var resultData = notificationTokens.ElementAt(i);

                notification.ClientId = resultData.Key;
                notification.Token = resultData.Value;
                // Failed sends are still recorded, with status Error, so every token in the batch
                // gets a stored row.
                notification.Status = fbResult.IsSuccess
                    ? NotificationStatus.Sent
                    : NotificationStatus.Error;
                notification.Created = DateTime.UtcNow;
                // Keeps only the trailing id. For example,
                // projects/your-firebase-project-id/messages/abc becomes abc, and ids without that
                // prefix stay unchanged.
                notification.MessageId = notification.MessageId.Contains(FIREBASE_RESPONSE_MESSAGE_PREFIX)
                    ? notification.MessageId.Replace(FIREBASE_RESPONSE_MESSAGE_PREFIX, "")
                    : notification.MessageId;
                notification.TryExtractBenefitData(message);

                tasks.Add(notification);
            }

            // The whole batch is saved in one call only after Firebase has answered, so nothing is
            // stored for a batch whose send throws.
            await _notificationRepository.AddMany(tasks);

            return tasks;
        }

        private NotificationBody NewlyCreatedBenefitNotificationBody(string benefitName, ServiceLanguage language)
        {
            // Any language other than English gets the Arabic title and body.
            return language == ServiceLanguage.English
                ? new NotificationBody($"A new benefit {benefitName} has arrived.", $"A new benefit {benefitName} has arrived and it could be all yours!")
                : new NotificationBody($"وصلت ميزة جديدة {benefitName}.", $"وصلت ميزة جديدة {benefitName} ويمكن أن تكون لك!");
        }

        private async Task SendEnglishNewlyCreatedBenefit(IEnumerable<BenefitPushNotificationView> benefitNotificationData,
            Dictionary<string, string> customData, int? userId)
        {
            var notification =
                BasePushNotification.NewBenefitNotification(
                    NewlyCreatedBenefitNotificationBody(benefitNotificationData.First().NameEN, ServiceLanguage.English),
                    customData);
            
            // Keeps one row per client, because SendMulticastChunkedAsync keys its batch
            // dictionary by ClientId and a repeated key would make ToDictionary throw.
            var englishClients = benefitNotificationData
                .Where(n => n.Language == ServiceLanguage.English)
                .Distinct(BenefitNotificationComparer.ClientIdComparer);

            await SendMulticastChunkedAsync(notification, englishClients, userId);
        }

        private async Task SendArabicNewlyCreatedBenefit(
            IEnumerable<BenefitPushNotificationView> benefitNotificationData,
            Dictionary<string, string> customData, int? userId)
        {
            var notification =
                BasePushNotification.NewBenefitNotification(
                    NewlyCreatedBenefitNotificationBody(benefitNotificationData.First().NameAR, ServiceLanguage.Arabic),
                    customData);
            
            var arabicClients = benefitNotificationData
                .Where(n => n.Language == ServiceLanguage.Arabic)
                .Distinct(BenefitNotificationComparer.ClientIdComparer);

            await SendMulticastChunkedAsync(notification, arabicClients, userId);
        }

        private async Task SendMulticastChunkedAsync(BasePushNotification notification,
            IEnumerable<BenefitPushNotificationView> clients, int? userId)
        {
            // Also returns when there are no clients at all, since All is true for an empty
            // sequence. In that case no Firebase call is made and nothing is stored.
            if (clients.All(client => client.NotificationToken == null))
            {
                return;
            }
            
            clients = clients.Where(client => client.NotificationToken != null);
            // The clients sequence is lazy, so the language filter, Distinct and this null filter
            // are all applied again while the chunks are enumerated.
            var tokenChunks = clients.Chunk(MAX_MULTICAST_SEND_CHUNK_SIZE);
            
            foreach (var clientList in tokenChunks)
            {
                // Batches are sent sequentially, so an exception in one batch stops the later
                // batches while earlier ones stay sent and stored.
                await SendMulticastAsync(notification, clientList.ToDictionary(o=> o.ClientId, o => o.NotificationToken), userId);
            }
        }
    }
}
