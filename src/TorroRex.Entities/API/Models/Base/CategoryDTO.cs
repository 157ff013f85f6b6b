namespace TorroRex.Entities.API.Models.Base
{
    public class CategoryDTO
    {
    }
}
