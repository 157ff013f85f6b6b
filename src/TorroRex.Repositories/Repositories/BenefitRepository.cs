/*
 * Reads benefits and their codes for clients and guests. The mobile offer lists all build on one
 * query that keeps live benefits within their UTC time window and counts their free codes. Each
 * list adds its own condition: guest visibility, featured, priced, or hiding one-user benefits the
 * client already holds. Other methods read single benefits, a client's redeemed codes,
 * soft-deleted rows and the devices to notify about a benefit.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.API.Models.BenefitModels.Mobile;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class BenefitRepository : BaseRepository<Benefit>, IBenefitRepository
    {
        // A benefit that is not deleted, with how many of its codes are still free.
        private const string WITH_QUANTITY = "SELECT b.*, (SELECT COUNT(*) FROM `RedeemedBenefit` r WHERE r.`BenefitId` = b.`Id` AND r.`Status` = @available) AS `QuantityRemaining`"
            + " FROM `Benefit` b WHERE b.`IsDeleted` = 0";
        // A benefit on offer: active, started and not yet ended.
        private const string ON_OFFER = WITH_QUANTITY + " AND b.`Status` = @active AND b.`StartDate` <= UTC_TIMESTAMP() AND (b.`EndDate` IS NULL OR b.`EndDate` > UTC_TIMESTAMP())";
        // A client is not offered again a one-user benefit they already hold a code of.
        private const string NOT_HELD = " AND NOT (IFNULL(b.`IsLimitedToOneUser`, 0) = 1 AND EXISTS (SELECT 1 FROM `RedeemedBenefit` h WHERE h.`BenefitId` = b.`Id` AND h.`ClientId` = @clientId))";
        /// <summary>
        /// Sorts by newest start date first, with Id breaking ties between benefits that start
        /// together.
        /// </summary>
        private const string ORDER = " ORDER BY b.`StartDate` DESC, b.`Id` DESC";

        public BenefitRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        /// <summary>
        /// Binds every parameter the fragments can name; clientId stays null for the guest lists,
        /// whose conditions do not use it.
        /// </summary>
        private Task<IEnumerable<BenefitMobileView>> OnOffer(string condition, int? clientId = null)
        {
            return _dataStore.Query<BenefitMobileView>(ON_OFFER + condition + ORDER,
                new { available = RedeemedBenefitType.AVAILABLE, active = BenefitStatus.Active, clientId });
        }

        public Task<Benefit> GetDetails(int benefitId)
        {
            // Returns null for a deleted benefit as well as for an unknown id; there is no date or
            // status check.
            return _dataStore.QueryFirstOrDefault<Benefit>("SELECT * FROM `Benefit` WHERE `Id` = @benefitId AND `IsDeleted` = 0", new { benefitId });
        }

        public Task<IEnumerable<BenefitMobileView>> GetBenefitOffersMobile(BenefitOfferParameters parameters, ServiceLanguage language, int clientId)
        {
            // Adds only the held-code filter, so a one-user benefit drops out once this client
            // holds any code of it, whatever that code's status.
            return OnOffer(NOT_HELD, clientId);
        }

        public Task<IEnumerable<BenefitMobileView>> GetGuestBenefits(BenefitOfferParameters parameters, ServiceLanguage language)
        {
            // Guests have no client id, so the held-code filter is left out and only the guest
            // flag narrows the list.
            return OnOffer(" AND b.`IsShownToGuests` = 1");
        }

        public Task<IEnumerable<BenefitMobileView>> GetFeaturedBenefitsMobile(BenefitOfferParameters parameters, ServiceLanguage language, int clientId)
        {
            return OnOffer(" AND b.`IsFeatured` = 1" + NOT_HELD, clientId);
        }

        public Task<IEnumerable<BenefitMobileView>> GetFeaturedGuestBenefitsMobile(BenefitOfferParameters parameters, ServiceLanguage language)
        {
            return OnOffer(" AND b.`IsFeatured` = 1 AND b.`IsShownToGuests` = 1");
        }

        // Shop benefits are the ones with a price.
        public Task<IEnumerable<BenefitMobileView>> GetShopBenefitsMobile(ShopBenefitParameters parameters, ServiceLanguage language)
        {
            // In this client-less variant there is no held-code filter.
            return OnOffer(" AND b.`Price` IS NOT NULL");
        }

        public Task<IEnumerable<BenefitMobileView>> GetShopBenefitsMobile(ShopBenefitParameters parameters, ServiceLanguage language, int clientId)
        {
            return OnOffer(" AND b.`Price` IS NOT NULL" + NOT_HELD, clientId);
        }

        public Task<IEnumerable<RedeemedBenefitMobileView>> GetRedeemedBenefitsMobile(int clientId, ExtendedWebParameters parameters)
        {
            // Joins the client's redeemed codes to their benefit names, most recent redemption
            // first with Id breaking ties; the join does not check IsDeleted, so codes of deleted
            // benefits are included.
            var sql = "SELECT r.`BenefitId`, b.`NameEN`, b.`NameAR`, b.`Type`, r.`PromoCode`, r.`Status`, r.`RedeemedDate`"
                + " FROM `RedeemedBenefit` r JOIN `Benefit` b ON b.`Id` = r.`BenefitId` WHERE r.`ClientId` = @clientId ORDER BY r.`RedeemedDate` DESC, r.`Id` DESC";
            var perPage = parameters?.PerPage ?? 0;
            // Paging applies only with a positive PerPage: PerPage 10 and Page 2 give LIMIT 10
            // OFFSET 10; null parameters return the whole history.
            if (perPage > 0)
            {
                sql += " LIMIT @perPage OFFSET @offset";
            }
            return _dataStore.Query<RedeemedBenefitMobileView>(sql, new { clientId, perPage, offset = (System.Math.Max(parameters?.Page ?? 1, 1) - 1) * perPage });
        }

        public Task<BenefitMobileView> GetMobileDetails(int benefitId)
        {
            // Uses only the quantity part of the query, so a benefit that is inactive, not yet
            // started or expired is still returned; a deleted one is not.
            return _dataStore.QueryFirstOrDefault<BenefitMobileView>(WITH_QUANTITY + " AND b.`Id` = @benefitId", new { benefitId, available = RedeemedBenefitType.AVAILABLE });
        }

        public Task<IEnumerable<Benefit>> GetAllSoftDeleted()
        {
            return _dataStore.Query<Benefit>("SELECT * FROM `Benefit` WHERE `IsDeleted` = 1");
        }

        // One row per device of a client that keeps a notification token, with the benefit's names.
        public Task<IEnumerable<BenefitPushNotificationView>> GetBenefitNotificationView(int benefitId)
        {
            // The device join names no benefit column, so each undeleted device pairs with the
            // benefit: one row per such device, and none for an unknown benefit id. The client's
            // language is used when present, otherwise the device's.
            return _dataStore.Query<BenefitPushNotificationView>(
                "SELECT d.`ClientId`, d.`Token` AS `NotificationToken`, IFNULL(c.`Language`, d.`Language`) AS `Language`, b.`NameEN`, b.`NameAR`"
                + " FROM `Benefit` b JOIN `ClientDeviceDetails` d ON d.`IsDeleted` = 0 LEFT JOIN `Client` c ON c.`Id` = d.`ClientId`"
                + " WHERE b.`Id` = @benefitId ORDER BY d.`Id`", new { benefitId });
        }

        public Task<Benefit> GetByGame(int gameId)
        {
            // Returns the highest-Id undeleted benefit played through the game, or null.
            return _dataStore.QueryFirstOrDefault<Benefit>(
                "SELECT * FROM `Benefit` WHERE `GameConfigurationId` = @gameId AND `IsDeleted` = 0 ORDER BY `Id` DESC LIMIT 1", new { gameId });
        }

        // Benefits on offer now: active, not deleted, started and not yet ended.
        public Task<IEnumerable<Benefit>> GetAllActive()
        {
            // Uses the same time window as the mobile offer lists, but returns plain Benefit rows
            // without the free-code count.
            return _dataStore.Query<Benefit>("SELECT * FROM `Benefit` WHERE `IsDeleted` = 0 AND `Status` = @active AND `StartDate` <= UTC_TIMESTAMP() AND (`EndDate` IS NULL OR `EndDate` > UTC_TIMESTAMP())",
                new { active = TorroRex.Entities.Enums.BenefitStatus.Active });
        }
    }
}
