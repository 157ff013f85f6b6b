namespace TorroRex.Entities.API.Models.HealthCheck
{
    public class HealthCheckResponse
    {
    }
}
