/*
 * Manages the codes a benefit hands out. Each row carries a Status (available, participating or
 * won) and a DeliveryState. Rows are bulk-added, counted per status, trimmed while still
 * available, picked one at a time by status through ByStatus, and listed with client emails for
 * winners.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.API.Models.BenefitModels.Email;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class RedeemedBenefitRepository : BaseRepository<RedeemedBenefit>, IRedeemedBenefitRepository
    {
        public RedeemedBenefitRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task BulkAdd(IEnumerable<RedeemedBenefit> redeemedBenefits)
        {
            return AddMany(redeemedBenefits);
        }

        public Task<IEnumerable<RedeemedBenefitStatusView>> GetCountsOfStatus(int benefitId)
        {
            // One row per status present, so a status with no rows is missing rather than zero.
            return _dataStore.Query<RedeemedBenefitStatusView>(
                "SELECT `Status`, COUNT(*) AS `Count` FROM `RedeemedBenefit` WHERE `BenefitId` = @benefitId GROUP BY `Status`", new { benefitId });
        }

        // Only codes nobody holds yet are taken away, the newest first.
        public Task DeleteNumberOfRedeemedBenefit(int count, int benefitId)
        {
            // DELETE with ORDER BY and LIMIT is MySQL syntax. Asking to remove more rows than are
            // available removes all available rows and no others.
            return _dataStore.Execute(
                "DELETE FROM `RedeemedBenefit` WHERE `BenefitId` = @benefitId AND `Status` = @status ORDER BY `Id` DESC LIMIT @count",
                new { benefitId, count, status = RedeemedBenefitType.AVAILABLE });
        }

        public Task<RedeemedBenefit> GetSingleAvailableReedemedBenefit(int benefitId)
        {
            // Returns the lowest-Id AVAILABLE row, or none when no available row is left.
            return ByStatus(benefitId, RedeemedBenefitType.AVAILABLE);
        }

        public Task<RedeemedBenefit> GetSingleWonReedemedBenefit(int benefitId)
        {
            return ByStatus(benefitId, RedeemedBenefitType.WON);
        }

        public Task<IEnumerable<RedeemedBenefit>> GetParticipating(int benefitId)
        {
            // Participating rows come in ascending Id order.
            return _dataStore.Query<RedeemedBenefit>(
                "SELECT * FROM `RedeemedBenefit` WHERE `BenefitId` = @benefitId AND `Status` = @status ORDER BY `Id`",
                new { benefitId, status = RedeemedBenefitType.PARTICIPATING });
        }

        public Task<IEnumerable<RedeemedBenefitEmailView>> GetEmailView(int benefitId)
        {
            // The inner JOIN requires the Benefit row. The LEFT JOIN on Client keeps winners that
            // have no client row, whose Email then comes back null.
            return _dataStore.Query<RedeemedBenefitEmailView>(
                "SELECT r.`BenefitId`, b.`Type`, r.`ClientId`, c.`Email`, r.`PromoCode` FROM `RedeemedBenefit` r"
                + " JOIN `Benefit` b ON b.`Id` = r.`BenefitId` LEFT JOIN `Client` c ON c.`Id` = r.`ClientId`"
                + " WHERE r.`BenefitId` = @benefitId AND r.`Status` = @status ORDER BY r.`Id`",
                new { benefitId, status = RedeemedBenefitType.WON });
        }

        public Task<RedeemedBenefit> GetUserRedeemedBenefit(int clientId, int benefitId)
        {
            // Matches any status. With no ORDER BY, if the client has several rows for the
            // benefit, which one is returned is not fixed.
            return _dataStore.QueryFirstOrDefault<RedeemedBenefit>(
                "SELECT * FROM `RedeemedBenefit` WHERE `BenefitId` = @benefitId AND `ClientId` = @clientId LIMIT 1", new { benefitId, clientId });
        }

        // The client already has a delivery of this benefit under way.
        public Task<RedeemedBenefit> GetFirstAlreadyDelivered(int benefitId, int clientId)
        {
            // Among STARTED rows of that client and benefit, the lowest Id is returned.
            return _dataStore.QueryFirstOrDefault<RedeemedBenefit>(
                "SELECT * FROM `RedeemedBenefit` WHERE `BenefitId` = @benefitId AND `ClientId` = @clientId AND `DeliveryState` = @state ORDER BY `Id` LIMIT 1",
                new { benefitId, clientId, state = RedeemedBenefitDeliveryState.STARTED });
        }

        public Task UpdateDeliveryState(int id, RedeemedBenefitDeliveryState state)
        {
            return _dataStore.Execute("UPDATE `RedeemedBenefit` SET `DeliveryState` = @state WHERE `Id` = @id", new { id, state });
        }

        public Task DeleteByBenefit(int benefitId)
        {
            // Removes every row of the benefit, whatever its status, won rows included.
            return _dataStore.Execute("DELETE FROM `RedeemedBenefit` WHERE `BenefitId` = @benefitId", new { benefitId });
        }

        /// <summary>
        /// Shared by the available and won lookups; ORDER BY Id takes the lowest-Id matching row
        /// first.
        /// </summary>
        private Task<RedeemedBenefit> ByStatus(int benefitId, RedeemedBenefitType status)
        {
            return _dataStore.QueryFirstOrDefault<RedeemedBenefit>(
                "SELECT * FROM `RedeemedBenefit` WHERE `BenefitId` = @benefitId AND `Status` = @status ORDER BY `Id` LIMIT 1", new { benefitId, status });
        }
    }
}
