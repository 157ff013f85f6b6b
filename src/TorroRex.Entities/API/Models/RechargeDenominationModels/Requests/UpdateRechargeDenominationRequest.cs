namespace TorroRex.Entities.API.Models.RechargeDenominationModels.Requests
{
    public class UpdateRechargeDenominationRequest
    {
    }
}
