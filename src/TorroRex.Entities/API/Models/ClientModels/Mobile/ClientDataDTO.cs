/*
 * Phone number with a flag telling whether it is a Brirero number.
 */
namespace TorroRex.Entities.API.Models.ClientModels.Mobile
{
    public class ClientDataDTO
    {
        public string PhoneNumber { get; set; }
        public bool IsBrireroNumber { get; set; }
    }
}
