/*
 * Declares storage for redeemed benefits, all keyed by benefit id and some also by client id. It
 * covers bulk insertion, per-status counts, single available or won entries, participants, email
 * views, delivery state updates and removal.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.API.Models.BenefitModels.Email;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IRedeemedBenefitRepository : IBaseRepository<RedeemedBenefit>
    {
        /// <summary>
        /// Takes a whole sequence in one call, for inserting many rows at once.
        /// </summary>
        Task BulkAdd(IEnumerable<RedeemedBenefit> redeemedBenefits);
        Task<IEnumerable<RedeemedBenefitStatusView>> GetCountsOfStatus(int benefitId);
        /// <summary>
        /// Takes a count as well as the benefit id, so only part of a benefit's redeemed rows can
        /// be removed.
        /// </summary>
        Task DeleteNumberOfRedeemedBenefit(int count, int benefitId);
        Task<RedeemedBenefit> GetSingleAvailableReedemedBenefit(int benefitId);
        Task<RedeemedBenefit> GetSingleWonReedemedBenefit(int benefitId);
        Task<IEnumerable<RedeemedBenefit>> GetParticipating(int benefitId);
        Task<IEnumerable<RedeemedBenefitEmailView>> GetEmailView(int benefitId);
        Task<RedeemedBenefit> GetUserRedeemedBenefit(int clientId, int benefitId);
        Task<RedeemedBenefit> GetFirstAlreadyDelivered(int benefitId, int clientId);
        /// <summary>
        /// Changes the delivery state of one row by its own id, not by benefit id.
        /// </summary>
        Task UpdateDeliveryState(int id, RedeemedBenefitDeliveryState state);
        Task DeleteByBenefit(int benefitId);
    }
}
