namespace TorroRex.Entities.API.Models.CallScreenOptionDto
{
    public class CallScreenDetailsDto
    {
    }
}
