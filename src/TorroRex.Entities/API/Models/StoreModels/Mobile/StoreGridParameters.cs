namespace TorroRex.Entities.API.Models.StoreModels.Mobile
{
    public class StoreGridParameters
    {
    }
}
