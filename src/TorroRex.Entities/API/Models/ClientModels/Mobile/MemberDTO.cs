/*
 * Carries a member's contact number, email, names and nationality as plain strings, with no format
 * checks.
 */
namespace TorroRex.Entities.API.Models.ClientModels.Mobile
{
    public class MemberDTO
    {
        public string ContactNumber { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Nationality { get; set; }
    }
}
