/*
 * Holds a blacklisted national id with its row Id. One constructor is empty for serializers, and
 * the other copies a stored row.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.BlacklistedNationalIDModels
{
    public class BlacklistedNationalIDDTO
    {
        public int Id { get; set; }
        public string NationalId { get; set; }

        public BlacklistedNationalIDDTO()
        {
        }

        public BlacklistedNationalIDDTO(BlacklistedNationalID e)
        {
            Id = e.Id;
            NationalId = e.NationalId;
        }
    }
}
