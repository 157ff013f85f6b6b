/*
 * Named game configuration stored as one string, with added and modified audit fields.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class GameConfiguration
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Configuration { get; set; }
        public int? AddedBy { get; set; }
        public DateTime AddedDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
