namespace TorroRex.Entities.API.Models.Portability
{
    public class PortInRequest
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public int CurrentOperatorId { get; set; }
    }
}
