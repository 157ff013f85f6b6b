/*
 * Declares data access for promo code pools: lookup by code or id, the active pools, a usage
 * counter and a code existence check, on top of IBaseRepository.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IPromoCodePoolRepository : IBaseRepository<PromoCodePool>
    {
        Task<PromoCodePool> GetByCode(string code);
        Task<PromoCodePool> GetById(int id);
        Task<IEnumerable<PromoCodePool>> GetActivePools();
        /// <summary>
        /// Returns a bare Task, so a caller gets no updated count back from either counter call.
        /// </summary>
        Task IncrementUsageCount(int id);
        Task DecrementUsageCount(int id);
        Task<bool> CodeExists(string code);
    }
}
