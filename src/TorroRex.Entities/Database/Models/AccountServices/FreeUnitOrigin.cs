/*
 * Points a free unit back to the offering key it came from.
 */
namespace TorroRex.Entities.Database.Models.AccountServices
{
    public class FreeUnitOrigin
    {
        public TorroRex.Entities.Database.Models.OfferingServices.OfferingKey OfferingId { get; set; }
    }
}
