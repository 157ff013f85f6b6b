/*
 * Builds a minimal mobile profile from client info and an optional primary plan, choosing the
 * contact email and the active phone number.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.ClientModels.Mobile
{
    public class BasicProfileData
    {
        public int ClientId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string PlanOfferingId { get; set; }
        public PaymentType? PaymentType { get; set; }

        /// <summary>
        /// ClientId and Id both receive client.Id; primaryPlan may be null, leaving PlanOfferingId
        /// and PaymentType null, but client must not be.
        /// </summary>
        public BasicProfileData(ClientInfo client, PrimaryPlan primaryPlan)
        {
            ClientId = client.Id;
            Id = client.Id;
            Status = client.Status;
            FirstName = client.FirstName;
            LastName = client.LastName;
            // CommunicationEmail wins unless it is null, empty or whitespace; for example "  "
            // falls back to Email.
            Email = string.IsNullOrWhiteSpace(client.CommunicationEmail) ? client.Email : client.CommunicationEmail;
            PhoneNumber = client.ActivePhoneNumber;
            PlanOfferingId = primaryPlan?.OfferingId;
            PaymentType = primaryPlan?.PaymentType;
        }

        public int Id { get; set; }

        public ClientStatus Status { get; set; }
    }
}
