namespace TorroRex.Entities.API.Models.EtisalModels.GetTTByID
{
    public class MobileGetTTByIDDTO
    {
    }
}
