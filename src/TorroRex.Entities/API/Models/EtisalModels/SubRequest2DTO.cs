namespace TorroRex.Entities.API.Models.EtisalModels
{
    public class SubRequest2DTO
    {
    }
}
