/*
 * Offer query with an optional bool named ActiveStatus.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.WebParams
{
    public class OfferParameters : WebParameters
    {
        public bool? ActiveStatus { get; set; }
    }
}
