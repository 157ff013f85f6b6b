namespace TorroRex.Entities.API.Models.RoamingTariffModels
{
    public class AddRoamingTariffModel
    {
    }
}
