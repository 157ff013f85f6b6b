namespace TorroRex.Entities.API.Models.Portability
{
    public class RequestPortInRequest
    {
    }
}
