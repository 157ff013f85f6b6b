namespace TorroRex.Entities.API.Models.NationalityModels
{
    public class EmailModel
    {
    }
}
