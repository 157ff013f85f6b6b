namespace TorroRex.Entities.API.Models.LineTermination
{
    public class LineTerminationRequest
    {
    }
}
