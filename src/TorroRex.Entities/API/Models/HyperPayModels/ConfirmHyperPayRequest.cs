namespace TorroRex.Entities.API.Models.HyperPayModels
{
    public class ConfirmHyperPayRequest
    {
    }
}
