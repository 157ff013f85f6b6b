namespace TorroRex.Entities.API.Models.SematiModels
{
    // The payload of the token Semati (Nafath) hands back once the person has answered.
    public class TokenData
    {
        public string status { get; set; }
        public long PersonId { get; set; }
        public string transId { get; set; }
        public string ServiceName { get; set; }
    }
}
