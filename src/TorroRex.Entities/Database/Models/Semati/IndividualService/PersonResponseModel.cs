namespace TorroRex.Entities.Database.Models.Semati.IndividualService
{
    public class PersonResponseModel
    {
    }
}
