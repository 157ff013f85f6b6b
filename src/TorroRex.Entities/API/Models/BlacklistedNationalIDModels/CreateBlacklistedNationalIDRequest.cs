/*
 * Asks to add one national id to the blacklist.
 */
namespace TorroRex.Entities.API.Models.BlacklistedNationalIDModels
{
    public class CreateBlacklistedNationalIDRequest
    {
        public string NationalId { get; set; }
    }
}
