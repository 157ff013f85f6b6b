namespace TorroRex.Entities.API.Models.TagModels
{
    public class TagOrderDTO
    {
    }
}
