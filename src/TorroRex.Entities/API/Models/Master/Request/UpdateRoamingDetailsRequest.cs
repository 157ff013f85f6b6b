namespace TorroRex.Entities.API.Models.Master.Request
{
    public class UpdateRoamingDetailsRequest
    {
    }
}
