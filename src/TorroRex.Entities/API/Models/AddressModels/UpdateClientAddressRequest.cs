/*
 * The address request fields plus the Id of the address being changed.
 */
namespace TorroRex.Entities.API.Models.AddressModels
{
    public class UpdateClientAddressRequest : BaseClientAddressRequest
    {
        public int Id { get; set; }
    }
}
