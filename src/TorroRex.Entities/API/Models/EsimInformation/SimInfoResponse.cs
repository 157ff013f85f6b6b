namespace TorroRex.Entities.API.Models.EsimInformation
{
    public class SimInfoResponse
    {
        public bool IsESIM { get; set; }
    }
}
