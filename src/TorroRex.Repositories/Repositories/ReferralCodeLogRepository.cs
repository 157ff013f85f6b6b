/*
 * Reads rows from the referral code log, each lookup keyed by a different mix of order, code,
 * status, referred number and offer. Every single-row lookup sorts by Id descending and takes one
 * row, so when several rows match it returns the newest one, or the default when none match. The
 * one list lookup returns every matching row, oldest first.
 */
using System.Collections.Generic;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ReferralCodeLogRepository : BaseRepository<ReferralCodeLog>, IReferralCodeLogRepository
    {
        public ReferralCodeLogRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        /// <summary>
        /// Newest log for this order in the given status. An order that went through several
        /// statuses has one row per status, and only the requested one is considered.
        /// </summary>
        public Task<ReferralCodeLog> Get(int orderId, int status)
        {
            return _dataStore.QueryFirstOrDefault<ReferralCodeLog>("SELECT * FROM `ReferralCodeLog` WHERE `OrderId` = @orderId AND `Status` = @status ORDER BY `Id` DESC LIMIT 1", new { orderId, status });
        }

        /// <summary>
        /// All logs of one code in one status, in insertion order by Id, with no limit on how many
        /// come back.
        /// </summary>
        public Task<IEnumerable<ReferralCodeLog>> Get(string code, int status)
        {
            return _dataStore.Query<ReferralCodeLog>("SELECT * FROM `ReferralCodeLog` WHERE `RefferalCode` = @code AND `Status` = @status ORDER BY `Id`", new { code, status });
        }

        /// <summary>
        /// Newest use of the code by this referred number, whatever its status.
        /// </summary>
        public Task<ReferralCodeLog> GetLastByCode(string code, string referredMsisdn)
        {
            return _dataStore.QueryFirstOrDefault<ReferralCodeLog>("SELECT * FROM `ReferralCodeLog` WHERE `RefferalCode` = @code AND `ReferredClientMsisdn` = @referredMsisdn ORDER BY `Id` DESC LIMIT 1", new { code, referredMsisdn });
        }

        /// <summary>
        /// Like GetLogByOrder, but only rows where this code was applied to the order count.
        /// </summary>
        public Task<ReferralCodeLog> GetLogByOrderAndPromo(int orderId, string code)
        {
            return _dataStore.QueryFirstOrDefault<ReferralCodeLog>("SELECT * FROM `ReferralCodeLog` WHERE `OrderId` = @orderId AND `RefferalCode` = @code ORDER BY `Id` DESC LIMIT 1", new { orderId, code });
        }

        /// <summary>
        /// Newest log for the order regardless of code or status.
        /// </summary>
        public Task<ReferralCodeLog> GetLogByOrder(int orderId)
        {
            return _dataStore.QueryFirstOrDefault<ReferralCodeLog>("SELECT * FROM `ReferralCodeLog` WHERE `OrderId` = @orderId ORDER BY `Id` DESC LIMIT 1", new { orderId });
        }

        // The latest log of the code applied to the referred number and offer.
        public Task<ReferralCodeLog> Get(string referredMsisdn, string offerId, string code)
        {
            return _dataStore.QueryFirstOrDefault<ReferralCodeLog>("SELECT * FROM `ReferralCodeLog` WHERE `ReferredClientMsisdn` = @referredMsisdn AND `OfferId` = @offerId AND `RefferalCode` = @code ORDER BY `Id` DESC LIMIT 1", new { referredMsisdn, offerId, code });
        }
    }
}
