/*
 * Flattens a stored client into a detail view holding both English and Arabic names, both email
 * fields, nationality, status and dates, with no language choice made. FromClient builds it from a
 * Client.
 */
using System;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.ClientModels
{
    public class ClientDetailView
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FirstNameAR { get; set; }
        public string LastNameAR { get; set; }
        public string Email { get; set; }
        public string CommunicationEmail { get; set; }
        public string PhoneNumber { get; set; }
        public string NationalityId { get; set; }
        public int Nationality { get; set; }
        public ClientStatus Status { get; set; }
        public DateTime RegistrationDate { get; set; }
        /// <summary>
        /// BirthDate and Gender are nullable and pass through as null when the client has none.
        /// </summary>
        public DateTime? BirthDate { get; set; }
        public Gender? Gender { get; set; }

        /// <summary>
        /// Copies every field one to one with no fallback between Email and CommunicationEmail or
        /// between English and Arabic names; a null client throws.
        /// </summary>
        public static ClientDetailView FromClient(Client client)
        {
            return new ClientDetailView
            {
                Id = client.Id,
                FirstName = client.FirstName,
                LastName = client.LastName,
                FirstNameAR = client.FirstNameAR,
                LastNameAR = client.LastNameAR,
                Email = client.Email,
                CommunicationEmail = client.CommunicationEmail,
                PhoneNumber = client.PhoneNumber,
                NationalityId = client.NationalityId,
                Nationality = client.Nationality,
                Status = client.Status,
                RegistrationDate = client.RegistrationDate,
                BirthDate = client.BirthDate,
                Gender = client.Gender
            };
        }
    }
}
