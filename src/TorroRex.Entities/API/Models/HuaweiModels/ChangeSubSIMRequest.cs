namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class ChangeSubSIMRequest
    {
        public string MSISDN { get; set; }
        public string OldICCID { get; set; }
        public string NewICCID { get; set; }
        public string EsimFlag { get; set; }
    }
}
