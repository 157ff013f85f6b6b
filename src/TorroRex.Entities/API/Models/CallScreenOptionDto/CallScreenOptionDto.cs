namespace TorroRex.Entities.API.Models.CallScreenOptionDto
{
    public class CallScreenOptionDto
    {
    }
}
