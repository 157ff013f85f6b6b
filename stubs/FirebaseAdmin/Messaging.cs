// Stand-in for the FirebaseAdmin library (Firebase Cloud Messaging), not served by any registry here.
// Only what the project calls: FirebaseMessaging.DefaultInstance.SendMulticastAsync with a MulticastMessage and
// its Notification, answered per token in a BatchResponse. Devices are registered by their token
// (FirebaseMessaging.RegisterDevice); each keeps the messages pushed to it (FirebaseMessaging.Received), and a token
// no device holds fails as FCM's UNREGISTERED does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FirebaseAdmin.Messaging
{
    public sealed class Notification
    {
        public string Title { get; set; }

        public string Body { get; set; }
    }

    public sealed class MulticastMessage
    {
        public IReadOnlyList<string> Tokens { get; set; }

        public IReadOnlyDictionary<string, string> Data { get; set; }

        public Notification Notification { get; set; }
    }

    public sealed class Message
    {
        public string Token { get; set; }

        public IReadOnlyDictionary<string, string> Data { get; set; }

        public Notification Notification { get; set; }
    }

    public sealed class FirebaseMessagingException : Exception
    {
        public FirebaseMessagingException(string message) : base(message)
        {
        }
    }

    public sealed class SendResponse
    {
        public string MessageId { get; set; }

        public FirebaseMessagingException Exception { get; set; }

        public bool IsSuccess => MessageId != null;
    }

    public sealed class BatchResponse
    {
        public BatchResponse(IReadOnlyList<SendResponse> responses)
        {
            Responses = responses;
        }

        public IReadOnlyList<SendResponse> Responses { get; }

        public int SuccessCount => Responses.Count(r => r.IsSuccess);

        public int FailureCount => Responses.Count - SuccessCount;
    }

    public sealed class FirebaseMessaging
    {
        private const string PROJECT_ID = "your-firebase-project-id";
        private static readonly ConcurrentDictionary<string, List<Message>> _devices = new();
        private static long _lastMessageId;

        /// <summary>
        /// This stub always gives an instance, whereas in FirebaseAdmin this property is null until
        /// a default FirebaseApp has been created.
        /// </summary>
        public static FirebaseMessaging DefaultInstance { get; } = new FirebaseMessaging();

        public static void RegisterDevice(string token)
        {
            _devices.TryAdd(token, new List<Message>());
        }

        public static IReadOnlyList<Message> Received(string token)
        {
            if (!_devices.TryGetValue(token, out var messages))
            {
                return new List<Message>();
            }
            lock (messages)
            {
                return messages.ToList();
            }
        }

        /// <summary>
        /// This stub never contacts FCM: it records the message in memory for tokens added with
        /// RegisterDevice. FirebaseAdmin sends each token's message over the network.
        /// </summary>
        public Task<BatchResponse> SendMulticastAsync(MulticastMessage message)
        {
            if (message.Tokens == null || message.Tokens.Count == 0 || message.Tokens.Count > 500)
            {
                throw new ArgumentException("Tokens must hold between 1 and 500 registration tokens.");
            }

            var responses = new List<SendResponse>();
            foreach (var token in message.Tokens)
            {
                if (string.IsNullOrEmpty(token) || !_devices.TryGetValue(token, out var messages))
                {
                    responses.Add(new SendResponse { Exception = new FirebaseMessagingException("Requested entity was not found.") });
                    continue;
                }
                lock (messages)
                {
                    messages.Add(new Message { Token = token, Data = message.Data, Notification = message.Notification });
                }
                responses.Add(new SendResponse { MessageId = $"projects/{PROJECT_ID}/messages/{Interlocked.Increment(ref _lastMessageId)}" });
            }
            return Task.FromResult(new BatchResponse(responses));
        }
    }
}
