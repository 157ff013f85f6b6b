/*
 * Tracks a token process for activating a line. It records the client, order, personal id, number
 * and ICCIDS, the action and an expiry flag. It also holds the token with its status text and
 * status code, the activation result and error code, and when the row was added, called back and
 * changed.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class ActivationTokenProcess
    {
        public int Id { get; set; }
        public int? ClientId { get; set; }
        public int? OrderId { get; set; }
        public string PersonalId { get; set; }
        public string TransactionId { get; set; }
        public string Random { get; set; }
        public string ServiceName { get; set; }
        public string MSISDN { get; set; }
        public string ICCIDS { get; set; }
        public ActivationActionType ActionType { get; set; }
        public bool IsExpired { get; set; }
        public string SematiStatus { get; set; }
        /// <summary>
        /// SematiStatus is free text beside the typed SematiStatusCode; nothing here keeps the two
        /// in step.
        /// </summary>
        public SematiTokenStatus SematiStatusCode { get; set; }
        public string SematiToken { get; set; }
        public ActivateClientStatus ActivationStatus { get; set; }
        public string ActivationErrorCode { get; set; }
        public DateTime? AddedDate { get; set; }
        public DateTime? CallBackDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
