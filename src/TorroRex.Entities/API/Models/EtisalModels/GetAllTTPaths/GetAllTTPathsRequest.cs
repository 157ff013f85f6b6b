/*
 * Empty request type for fetching all ticket paths; it carries no parameters.
 */
namespace TorroRex.Entities.API.Models.EtisalModels.GetAllTTPaths
{
    public class GetAllTTPathsRequest
    {
    }
}
