namespace TorroRex.Entities.API.Models.Adjust
{
    public class AdjustEventsParameters
    {
    }
}
