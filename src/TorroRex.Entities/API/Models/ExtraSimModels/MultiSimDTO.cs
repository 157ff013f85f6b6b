namespace TorroRex.Entities.API.Models.ExtraSimModels
{
    public class MultiSimDTO
    {
    }
}
