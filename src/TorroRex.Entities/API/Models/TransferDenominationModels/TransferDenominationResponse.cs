namespace TorroRex.Entities.API.Models.TransferDenominationModels
{
    public class TransferDenominationResponse
    {
    }
}
