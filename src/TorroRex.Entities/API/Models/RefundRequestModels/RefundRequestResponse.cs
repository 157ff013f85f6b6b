/*
 * Exposes a stored refund request to API callers; the constructor copies every field of the
 * database entity one-to-one.
 */
using System;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.RefundRequestModels
{
    public class RefundRequestResponse
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public string Msisdn { get; set; }
        public decimal Amount { get; set; }
        public string Reason { get; set; }
        public bool IsValid { get; set; }
        /// <summary>
        /// Stays nullable, so a null decision is kept distinct from true and false through the
        /// copy.
        /// </summary>
        public bool? IsApproved { get; set; }
        public DateTime AddedDate { get; set; }

        /// <summary>
        /// A null entity throws NullReferenceException on the first field read.
        /// </summary>
        public RefundRequestResponse(RefundRequest refundRequest)
        {
            Id = refundRequest.Id;
            ClientId = refundRequest.ClientId;
            Msisdn = refundRequest.Msisdn;
            Amount = refundRequest.Amount;
            Reason = refundRequest.Reason;
            IsValid = refundRequest.IsValid;
            IsApproved = refundRequest.IsApproved;
            AddedDate = refundRequest.AddedDate;
        }
    }
}
