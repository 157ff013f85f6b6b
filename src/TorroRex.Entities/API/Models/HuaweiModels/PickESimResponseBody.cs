namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class PickESimResponseBody
    {
        public string ICCID { get; set; }
    }
}
