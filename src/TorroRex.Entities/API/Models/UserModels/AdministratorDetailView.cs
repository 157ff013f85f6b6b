namespace TorroRex.Entities.API.Models.UserModels
{
    public class AdministratorDetailView
    {
        public string Status { get; set; }
        public int Id { get; set; }
        public string Permissions { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
    }
}
