namespace TorroRex.Entities.API.Models.ClientDeviceDetailsModels
{
    public class ClientDeviceDetailsDto
    {
    }
}
