namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class PickESIMBody
    {
        public string ProfileType { get; set; }
    }
}
