/*
 * A national id on a blacklist, with who added or changed it and when.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class BlacklistedNationalID
    {
        public int Id { get; set; }
        public string NationalId { get; set; }
        public int? AddedBy { get; set; }
        public DateTime AddedDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }

        public BlacklistedNationalID()
        {
        }

        /// <summary>
        /// Sets only the id; AddedDate stays at its default until it is set elsewhere.
        /// </summary>
        public BlacklistedNationalID(string nationalId)
        {
            NationalId = nationalId;
        }
    }
}
