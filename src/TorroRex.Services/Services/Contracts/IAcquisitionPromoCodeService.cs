/*
 * Declares promo code operations: applying and cancelling a code for a client, checking whether a
 * code can be applied, finding the log for an order, bulk-adding codes from an uploaded file and
 * listing prefixes.
 */
using Microsoft.AspNetCore.Http;
using TorroRex.Entities.API.Models.ReferralCode.DTO;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;
using ReferralCodeReq = TorroRex.Entities.API.Models.ReferralCode.RequestModels.ReferralCodeReq;

namespace TorroRex.Services.Services.Contracts
{
    public interface IAcquisitionPromoCodeService
    {
        Task<ReferralCodeDTO> ApplyPromoCode(ReferralCodeReq request, int clientId, ServiceLanguage language);

        Task<ReferralCodeDTO> CancelPromoCode(ReferralCodeReq reques, int clientId, ServiceLanguage language);

        Task<bool> PromoCodeApplingValidity(string promoCode);

        Task<AcquisitionPromoCodeLog> GetAppliedPromoLogForOrder(int orderId, string promoCode);

        /// <summary>
        /// Codes come from an uploaded IFormFile; the result is a string list.
        /// </summary>
        Task<List<string>> AddPromoCodes(IFormFile file);

        List<string> GetAvailablePrefixes();
    }
}
