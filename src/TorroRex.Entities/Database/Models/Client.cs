using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class Client
    {
        public int Id { get; set; }
        public string PhoneNumber { get; set; }
        public int Nationality { get; set; }
        public string NationalityId { get; set; }
        public byte? NationalityType { get; set; }
        public Eligibility Eligibility { get; set; }
    }
}
