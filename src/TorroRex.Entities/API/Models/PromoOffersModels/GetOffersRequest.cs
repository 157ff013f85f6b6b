/*
 * Carries only the MSISDN to get offers for.
 */
using System.Collections.Generic;
using System.Linq;
using TorroRex.Entities.API.Models.ITGModels;

namespace TorroRex.Entities.API.Models.PromoOffersModels
{
    public class GetOffersRequest
    {
        public string Msisdn { get; set; }
    }
}
