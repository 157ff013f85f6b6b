/*
 * A ticket request for a game by a client, with contact details, gender, nationality id, name and
 * a confirmation flag.
 */
using System;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.AbsherSettings;

namespace TorroRex.Entities.Database.Models
{
    public class BlueIDsTickets
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public DateTime CreationDate { get; set; }
        public string Email { get; set; }
        public string Msisdn { get; set; }
        public int gameId { get; set; }
        public string Gender { get; set; }
        /// <summary>
        /// IsConfirmed starts false, since nothing in this type sets it.
        /// </summary>
        public bool IsConfirmed { get; set; }
        public string NationalityId { get; set; }
        public string Name { get; set; }
    }
}
