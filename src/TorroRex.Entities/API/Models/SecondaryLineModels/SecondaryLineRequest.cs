namespace TorroRex.Entities.API.Models.SecondaryLineModels
{
    public class SecondaryLineRequest
    {
    }
}
