namespace TorroRex.Entities.API.Models.ValueAddedInfo
{
    public class ValueAddedResponse
    {
    }
}
