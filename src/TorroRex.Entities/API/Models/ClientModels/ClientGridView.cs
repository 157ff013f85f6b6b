/*
 * Row shape for client lists, a subset of the detail view without Arabic names, communication
 * email, birth date or gender.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.ClientModels
{
    public class ClientGridView
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string NationalityId { get; set; }
        public ClientStatus Status { get; set; }
        public DateTime RegistrationDate { get; set; }
    }
}
