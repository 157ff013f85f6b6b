namespace TorroRex.Entities.API.Models.RefundRequestModels
{
    public class RefundRequestResponse
    {
    }
}
