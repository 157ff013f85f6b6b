/*
 * Contact and order details for an activated SIM: email, nationality, contact and booked numbers,
 * first and last names, an optional birth date, eSIM text and address.
 */
using System;

namespace TorroRex.Entities.API.Models.MailChimpModel
{
    public class SimActivateData
    {
        public string Email { get; set; }
        public string Nationality { get; set; }
        public string ContactNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string BookedNumber { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string eSIM { get; set; }
        public string Address { get; set; }
    }
}
