/*
 * Flattened view of a logged tracking event for listings, built from an AdjustEventLog.
 */
using System;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.Adjust
{
    public class AdjustEventDto
    {
        public int Id { get; set; }
        public string Event { get; set; }
        public int ClientId { get; set; }
        public string Msisdn { get; set; }
        public bool HasToken { get; set; }
        public string Detail { get; set; }
        public string Action { get; set; }
        public bool IsPending { get; set; }
        public bool IsSubmitted { get; set; }
        public DateTime CreationDate { get; set; }

        public AdjustEventDto()
        {
        }

        public AdjustEventDto(AdjustEventLog log)
        {
            Id = log.Id;
            Event = log.Event;
            ClientId = log.ClientId;
            Msisdn = log.Msisdn;
            // A log counts as having a token when either of its two device ids is non-empty.
            HasToken = !string.IsNullOrEmpty(log.DeviceAdsId) || !string.IsNullOrEmpty(log.DeviceId);
            Detail = log.Parameters;
            // The action is "Callback" only for a log with a token that is neither submitted nor
            // pending. For example, HasToken true, IsSubmitted false and IsPending false gives
            // "Callback"; any other mix gives "None". HasToken must already be set when this line
            // runs.
            Action = HasToken && !log.IsSubmitted && !log.IsPending ? "Callback" : "None";
            IsPending = log.IsPending;
            IsSubmitted = log.IsSubmitted;
            CreationDate = log.CreationDate;
        }
    }
}
