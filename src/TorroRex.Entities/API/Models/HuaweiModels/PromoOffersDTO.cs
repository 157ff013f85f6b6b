/*
 * Groups promo offers under one code, and the Offers list starts empty rather than null.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class PromoOffersDTO
    {
        public string PromoCode { get; set; }
        public List<PromoOfferDTO> Offers { get; set; } = new List<PromoOfferDTO>();
    }
}
