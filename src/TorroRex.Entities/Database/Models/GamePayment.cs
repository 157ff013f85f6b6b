/*
 * Payment a client makes for a game configuration, with amount, status, message and time.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class GamePayment
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public int GameConfigurationId { get; set; }
        public decimal Amount { get; set; }
        public PaymentStatus Status { get; set; }
        public string Message { get; set; }
        public DateTime AddedDate { get; set; }

        public GamePayment()
        {
        }

        /// <summary>
        /// Creates the payment in the Pending state with AddedDate set to the UTC time. Message
        /// stays null until a result is recorded.
        /// </summary>
        public GamePayment(int clientId, int gameConfigurationId, decimal amount)
        {
            ClientId = clientId;
            GameConfigurationId = gameConfigurationId;
            Amount = amount;
            Status = PaymentStatus.Pending;
            AddedDate = DateTime.UtcNow;
        }
    }
}
