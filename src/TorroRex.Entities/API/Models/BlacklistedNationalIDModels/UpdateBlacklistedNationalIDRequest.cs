/*
 * Asks to change the national id stored under a given Id.
 */
namespace TorroRex.Entities.API.Models.BlacklistedNationalIDModels
{
    public class UpdateBlacklistedNationalIDRequest
    {
        public int Id { get; set; }
        public string NationalId { get; set; }
    }
}
