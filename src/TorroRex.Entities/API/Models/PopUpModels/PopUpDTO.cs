namespace TorroRex.Entities.API.Models.PopUpModels
{
    public class PopUpDTO
    {
    }
}
