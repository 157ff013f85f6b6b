namespace TorroRex.Entities.API.Models
{
    public class SimCardInfoModel
    {
    }
}
