/*
 * Tells whether a promo code applies and lists the offers it yields.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.PromoCode
{
    public class PromoCodeOfferResultDTO
    {
        public bool IsPromoCode { get; set; }
        public List<PromoOfferInfoDTO> PromoOfferInfo { get; set; }
    }
}
