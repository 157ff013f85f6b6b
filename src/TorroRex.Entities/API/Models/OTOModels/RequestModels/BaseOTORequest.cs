/*
 * Shared base of the coverage, time-slot, token and create-order request types; it declares no
 * members.
 */
namespace TorroRex.Entities.API.Models.OTOModels.RequestModels
{
    public class BaseOTORequest
    {
    }
}
