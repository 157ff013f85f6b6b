/*
 * Maps one third party's error code to an English and an Arabic message.
 */
namespace TorroRex.Entities.Database.Models
{
    public class ThirdPartyError
    {
        public int Id { get; set; }
        public string ThirdParty { get; set; }
        public string ErrorCode { get; set; }
        public string MessageEN { get; set; }
        public string MessageAR { get; set; }
    }
}
