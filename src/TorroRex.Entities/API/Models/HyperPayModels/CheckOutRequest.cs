/*
 * Gathers what is needed to start a checkout for a client: entity type, amount, client id, names,
 * contact email, merchant transaction id, address and creation time.
 */
using System;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.HyperPayModels
{
    public class CheckOutRequest
    {
        public HyperPayEntityType EntityType { get; set; }
        public decimal Amount { get; set; }
        public int ClientId { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MerchantTransactionId { get; set; }
        public ClientAddress ClientAddress { get; set; }
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// client must not be null, because its fields are read directly. clientAddress may be null
        /// and is stored as given.
        /// </summary>
        public CheckOutRequest(HyperPayEntityType entityType, decimal amount, Client client, string merchantTransactionId, ClientAddress clientAddress, DateTime createdDate)
        {
            EntityType = entityType;
            Amount = amount;
            ClientId = client.Id;
            // Takes the first non-blank value of CommunicationEmail, then Email, and otherwise the
            // literal "NOT SET". For example, a whitespace-only CommunicationEmail with a filled
            // Email gives Email, and both blank gives "NOT SET".
            Email = !string.IsNullOrWhiteSpace(client.CommunicationEmail) ? client.CommunicationEmail : (string.IsNullOrWhiteSpace(client.Email) ? "NOT SET" : client.Email);
            FirstName = client.FirstName;
            LastName = client.LastName;
            MerchantTransactionId = merchantTransactionId;
            ClientAddress = clientAddress;
            CreatedDate = createdDate;
        }
    }
}
