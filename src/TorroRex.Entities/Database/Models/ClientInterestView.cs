/*
 * Row shape for an interest shown to a client, with English and Arabic names and images and a flag
 * for whether the client picked it.
 */
namespace TorroRex.Entities.Database.Models
{
    public class ClientInterestView
    {
        public int InterestId { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public string ImageEN { get; set; }
        public string ImageAR { get; set; }
        public bool IsSelected { get; set; }
    }
}
