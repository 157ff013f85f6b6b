namespace TorroRex.Entities.API.Models.LineTempSuspension
{
    public class LineTempSuspensionRequest
    {
    }
}
