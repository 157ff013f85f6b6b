namespace TorroRex.Entities.API.Models.OTOModels.ResponseModels
{
    public class OTOCitiesPaging
    {
    }
}
