namespace TorroRex.Entities.API.Models.RechargeDenominationModels.DTO
{
    public class RechargeDenominationMobileDTO
    {
    }
}
