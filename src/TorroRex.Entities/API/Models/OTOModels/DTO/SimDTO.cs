namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class SimDTO
    {
        public string MSISDN { get; set; }
        public string ICCID { get; set; }
        public TorroRex.Entities.Enums.SimType SimType { get; set; }
    }
}
