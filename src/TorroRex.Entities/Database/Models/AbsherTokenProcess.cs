/*
 * Holds one row of a verification token process for a line: the client, number and ICCID it
 * concerns, the action, the person checked, and the token, transaction and deep link issued. It
 * also keeps a typed status, two free-text status strings and three timestamps. The type has no
 * logic, so every value comes from the code that fills it.
 */
using System;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.AbsherSettings;

namespace TorroRex.Entities.Database.Models
{
    public class AbsherTokenProcess
    {
        public int Id { get; set; }
        /// <summary>
        /// ClientId and OrderId are nullable, so a row may carry no client or order.
        /// </summary>
        public int? ClientId { get; set; }
        public string MSISDN { get; set; }
        public string ICCID { get; set; }
        public ActivationActionType ActionType { get; set; }
        public bool isExpired { get; set; }
        public string PersonId { get; set; }
        public AbsherPersonType PersonType { get; set; }
        public string ServiceName { get; set; }
        public int? OrderId { get; set; }
        public string AbsherToken { get; set; }
        public string TransactionId { get; set; }
        public string BorderId { get; set; }
        public string AbsherDeepLink { get; set; }
        public AbsherVerficationStatus AbsherVerficationStatus { get; set; }
        public string VerificatoinStatus { get; set; }
        public string RequestStatus { get; set; }
        public DateTime? AddedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public DateTime? CheckStatusDate { get; set; }
    }
}
