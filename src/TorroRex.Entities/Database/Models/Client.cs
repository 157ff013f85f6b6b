namespace TorroRex.Entities.Database.Models
{
    public class Client
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string CommunicationEmail { get; set; }
        public string FirstName { get; set; }
        public string FirstNameAR { get; set; }
        public string LastName { get; set; }
        public string LastNameAR { get; set; }
        public string Guid { get; set; }
        public bool? IsNewPool { get; set; }
        public string HuaweiAccountId { get; set; }
    }
}
