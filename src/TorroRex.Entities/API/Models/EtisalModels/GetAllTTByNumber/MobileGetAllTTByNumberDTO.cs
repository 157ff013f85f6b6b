namespace TorroRex.Entities.API.Models.EtisalModels.GetAllTTByNumber
{
    public class MobileGetAllTTByNumberDTO
    {
    }
}
