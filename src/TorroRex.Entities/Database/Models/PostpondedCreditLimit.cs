/*
 * A credit limit queued for a number and client, with the old and new offering ids, the date it
 * becomes ready and a status taken from PostpondedCreditLimitStatus.
 */
using TorroRex.Entities.Database.Models.OfferingServices;
using System;

namespace TorroRex.Entities.Database.Models
{
    public class PostpondedCreditLimit
    {
        public int Id { get; set; }
        public string Msisdn { get; set; }
        public decimal NewCreditLimit { get; set; }
        public PostpondedCreditLimitStatus Status { get; set; }
        public DateTime ReadyDate { get; set; }
        public int ClientId { get; set; }
        public string OldOfferingId { get; set; }
        public string NewOfferingId { get; set; }

        /// <summary>
        /// Leaves Status at New (0) and ReadyDate at DateTime.MinValue.
        /// </summary>
        public PostpondedCreditLimit()
        {
        }

        // A move to a postpaid plan: its credit limit is posted from the first day of the next month.
        public PostpondedCreditLimit(TorroRex.Entities.API.Models.OfferModels.Requests.ChangeOfferingRequest request, int clientId, string oldOfferingId, decimal creditLimit)
        {
            // The clock is read once so the year and month come from the same instant.
            var now = DateTime.UtcNow;
            Msisdn = request.PhoneNumber;
            ClientId = clientId;
            OldOfferingId = oldOfferingId;
            NewOfferingId = request.NewOfferId;
            NewCreditLimit = creditLimit;
            Status = PostpondedCreditLimitStatus.New;
            // Takes midnight UTC on the 1st of the current month and moves it on one month. Any
            // day of a month gives the 1st of the next month, and December rolls over to January
            // of the following year.
            ReadyDate = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc).AddMonths(1);
        }
    }
}
