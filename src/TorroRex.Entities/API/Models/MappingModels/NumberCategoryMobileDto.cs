namespace TorroRex.Entities.API.Models.MappingModels
{
    public class NumberCategoryMobileDto
    {
    }
}
