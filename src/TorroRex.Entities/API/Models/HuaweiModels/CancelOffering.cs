/*
 * Names the offering Id to cancel on the given phone number.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class CancelOffering
    {
        public string PhoneNumber { get; set; }
        public string OfferingId { get; set; }
    }
}
