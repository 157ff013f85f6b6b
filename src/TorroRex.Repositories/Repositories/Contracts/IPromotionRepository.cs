/*
 * Declares promotion lookups by promo code, by code with offering and optional secondary plan, and
 * by subscriber number, on top of IBaseRepository.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IPromotionRepository : IBaseRepository<Promotion>
    {
        Task<IEnumerable<Promotion>> Get(string promoCode);
        Task<Promotion> GetByCodeAndOffer(string promoCode, string offeringId, int? secondaryPlanId);
        /// <summary>
        /// The current time comes in as a parameter, so the caller chooses the moment against which
        /// activity is judged.
        /// </summary>
        Task<IEnumerable<Promotion>> GetActive(string promoCode, string msisdn, DateTime now);
        Task<Promotion> GetActiveOffer(string msisdn, string offeringId, DateTime now);
    }
}
