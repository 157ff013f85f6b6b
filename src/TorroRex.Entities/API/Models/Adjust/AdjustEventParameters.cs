namespace TorroRex.Entities.API.Models.Adjust
{
    public class AdjustEventParameters
    {
        public TorroRex.Entities.Enums.AdjustEvent Event { get; set; }
        public int ClientId { get; set; }
    }
}
