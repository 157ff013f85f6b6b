namespace TorroRex.Entities.API.Models.EtisalModels
{
    public class SubRequest1DTO
    {
    }
}
