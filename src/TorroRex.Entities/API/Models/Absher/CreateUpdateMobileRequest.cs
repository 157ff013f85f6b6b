namespace TorroRex.Entities.API.Models.Absher
{
    public class CreateUpdateMobileRequest
    {
    }
}
