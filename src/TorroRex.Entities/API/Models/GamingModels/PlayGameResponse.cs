/*
 * Builds the answer to a game play from one GamePayment, which must not be null: its Id, status
 * and amount. It adds a balance that may be null and a payment history. The history is copied into
 * a list, and a null history becomes an empty list, so the constructor never leaves PaymentHistory
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.GamingModels
{
    public class PlayGameResponse
    {
        public int PaymentId { get; set; }
        public PaymentStatus Status { get; set; }
        public decimal Amount { get; set; }
        public decimal? Balance { get; set; }
        public IEnumerable<GamePayment> PaymentHistory { get; set; }

        public PlayGameResponse(GamePayment payment, decimal? balance, IEnumerable<GamePayment> paymentHistory)
        {
            PaymentId = payment.Id;
            Status = payment.Status;
            Amount = payment.Amount;
            Balance = balance;
            PaymentHistory = paymentHistory?.ToList() ?? new List<GamePayment>();
        }
    }
}
