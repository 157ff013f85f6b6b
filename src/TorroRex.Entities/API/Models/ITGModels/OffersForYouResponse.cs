/*
 * Adds a list of offers to the base code and message.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.ITGModels
{
    public class OffersForYouResponse : BaseITGResponse
    {
        public List<ITGOffer> offers { get; set; }
    }
}
