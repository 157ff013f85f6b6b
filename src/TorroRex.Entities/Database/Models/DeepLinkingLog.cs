/*
 * One deep-link visit, recording the client, number, URL, page and time.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class DeepLinkingLog
    {
        public int Id { get; set; }
        public DateTime CreationDate { get; set; }
        public int ClientId { get; set; }
        public string Msisdn { get; set; }
        public string URL { get; set; }
        public string Page { get; set; }
    }
}
