/*
 * Contact and order details for a SIM order: email, nationality, contact number, address and
 * booked number.
 */
using System;

namespace TorroRex.Entities.API.Models.MailChimpModel
{
    public class SimOrderData
    {
        public string Email { get; set; }
        public string Nationality { get; set; }
        public string ContactNumber { get; set; }
        public string Address { get; set; }
        public string BookedNumber { get; set; }
    }
}
