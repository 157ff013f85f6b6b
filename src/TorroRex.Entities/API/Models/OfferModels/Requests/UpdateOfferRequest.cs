/*
 * Adds the target offer Id to the shared editable offer fields.
 */
using TorroRex.Entities.API.Models.OfferModels.Base;

namespace TorroRex.Entities.API.Models.OfferModels.Requests
{
    public class UpdateOfferRequest : OfferModelBase
    {
        public int Id { get; set; }
    }
}
