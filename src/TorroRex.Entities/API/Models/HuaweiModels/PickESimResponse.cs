namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class PickESimResponse
    {
        public PickESimResponseBody PickESimResponseBody { get; set; }
    }
}
