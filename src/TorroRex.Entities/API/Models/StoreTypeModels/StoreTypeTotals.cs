namespace TorroRex.Entities.API.Models.StoreTypeModels
{
    public class StoreTypeTotals
    {
    }
}
