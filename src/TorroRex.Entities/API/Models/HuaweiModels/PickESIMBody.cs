namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class PickESIMBody
    {
    }
}
