/*
 * Push notification input for one msisdn, with a title, message text and a separate content
 * string.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.ITGModels
{
    public class PushNotificationRequest
    {
        public string msisdn { get; set; }
        public string title { get; set; }
        public string message { get; set; }

        public string content { get; set; }
    }
}
