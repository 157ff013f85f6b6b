/*
 * Assembles a promissory note payload from three sources. The note supplies the number and plan,
 * the client supplies identity and contact details, and the commitment supplies its id and period.
 * The order id and test flag come straight from the caller.
 */
using TorroRex.Entities.API.Models.CommitmentModels;
using TorroRex.Entities.API.Models.PromissoryNoteModels;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.SalesAppModels
{
    public class PromissoryNoteRequest
    {
        public string OrderId { get; set; }
        public string MSISDN { get; set; }
        public string NationalId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public int PlanId { get; set; }
        public int CommitmentId { get; set; }
        public int CommitmentPeriod { get; set; }
        public int IsTest { get; set; }

        /// <summary>
        /// Any null note, client or commitment throws NullReferenceException on its first field
        /// read.
        /// </summary>
        public PromissoryNoteRequest(PromissoryNoteDTO note, Client client, CommitmentGridView commitment, string orderId, bool isTest)
        {
            OrderId = orderId;
            MSISDN = note.MSISDN;
            NationalId = client.NationalityId;
            FirstName = client.FirstName;
            LastName = client.LastName;
            PhoneNumber = client.PhoneNumber;
            Email = client.Email;
            PlanId = note.PlanId;
            CommitmentId = commitment.Id;
            CommitmentPeriod = commitment.CommitmentPeriod;
            // The test flag is sent as the integer 1 or 0 rather than as a boolean.
            IsTest = isTest ? 1 : 0;
        }
    }
}
