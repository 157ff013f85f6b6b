/*
 * Flattens an offers response into parallel lists of ids and names, plus full offer views, all in
 * the response's order.
 */
using System.Collections.Generic;
using System.Linq;
using TorroRex.Entities.API.Models.ITGModels;

namespace TorroRex.Entities.API.Models.PromoOffersModels
{
    public class OffersForYouDTO
    {
        public List<string> OfferIds { get; set; }
        public List<string> Names { get; set; }
        public List<OfferForYou> Offers { get; set; } = new List<OfferForYou>();

        public OffersForYouDTO()
        {
        }

        public OffersForYouDTO(OffersForYouResponse response)
        {
            // A null response or null offers list yields three empty lists, not nulls. Each list
            // is projected separately from the same source sequence. The parameterless
            // constructor, by contrast, leaves OfferIds and Names null.
            OfferIds = response?.offers?.Select(o => o.offerId).ToList() ?? new List<string>();
            Names = response?.offers?.Select(o => o.name).ToList() ?? new List<string>();
            Offers = response?.offers?.Select(o => new OfferForYou(o)).ToList() ?? new List<OfferForYou>();
        }
    }
}
