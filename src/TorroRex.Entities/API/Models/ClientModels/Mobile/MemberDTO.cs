namespace TorroRex.Entities.API.Models.ClientModels.Mobile
{
    public class MemberDTO
    {
        public string Email { get; set; }
        public string Nationality { get; set; }
        public string ContactNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
