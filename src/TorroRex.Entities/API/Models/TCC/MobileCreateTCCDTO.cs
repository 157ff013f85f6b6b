namespace TorroRex.Entities.API.Models.TCC
{
    public class MobileCreateTCCDTO
    {
    }
}
