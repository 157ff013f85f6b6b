namespace TorroRex.Entities.API.Models.ClientDeviceDetailsModels
{
    public class ClientDeviceDetailsRequest
    {
    }
}
