namespace TorroRex.Entities.API.Models.ClientModels
{
    public class ClientGridView
    {
    }
}
