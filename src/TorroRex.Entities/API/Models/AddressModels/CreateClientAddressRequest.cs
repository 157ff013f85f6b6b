/*
 * Adds nothing to its base, so every field comes from BaseClientAddressRequest.
 */
namespace TorroRex.Entities.API.Models.AddressModels
{
    public class CreateClientAddressRequest : BaseClientAddressRequest
    {
    }
}
