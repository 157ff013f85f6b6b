namespace TorroRex.Entities.API.Models.SimUsageModels
{
    public class QueryCDRRequest
    {
    }
}
