namespace TorroRex.Entities.API.Models.EtisalModels
{
    public class MainRequestDTO
    {
    }
}
