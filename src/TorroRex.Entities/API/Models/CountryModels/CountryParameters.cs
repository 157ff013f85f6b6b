namespace TorroRex.Entities.API.Models.CountryModels
{
    public class CountryParameters
    {
    }
}
