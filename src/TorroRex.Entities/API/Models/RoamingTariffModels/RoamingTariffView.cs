namespace TorroRex.Entities.API.Models.RoamingTariffModels
{
    public class RoamingTariffView
    {
    }
}
