/*
 * Reads the Adjust event log in three ways: one pending event for a client and order, a page of
 * events in a date range with totals, and the events in a range still to be sent. The shared range
 * filter binds From, To and AdjustToken, so every query that uses it must pass parameters with
 * those three names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class AdjustEventRepository : BaseRepository<AdjustEventLog>, IAdjustEventRepository
    {
        /// <summary>
        /// BETWEEN includes both ends of the range; a null AdjustToken drops the event filter, so
        /// every event in the range matches.
        /// </summary>
        private const string IN_RANGE = "`CreationDate` BETWEEN @From AND @To AND (@AdjustToken IS NULL OR `Event` = @AdjustToken)";

        public AdjustEventRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // The oldest event of this kind kept back for this client and order.
        public Task<AdjustEventLog> GetPendingEvent(string adjustEvent, int clientId, int orderId)
        {
            return _dataStore.QueryFirstOrDefault<AdjustEventLog>(
                "SELECT * FROM `AdjustEventLog` WHERE `IsPending` = 1 AND `Event` = @adjustEvent AND `ClientId` = @clientId AND `OrderId` = @orderId ORDER BY `Id` LIMIT 1",
                new { adjustEvent, clientId, orderId });
        }

        public async Task<TotalsBase<AdjustEventLog>> GetEvents(AdjustEventsParameters parameters)
        {
            // A PerPage of zero or less falls back to 50, and a page below 1 is read as page 1;
            // for example, PerPage 20 and Page 3 give offset 40.
            var perPage = parameters.PerPage > 0 ? parameters.PerPage : 50;
            var args = new { parameters.From, parameters.To, parameters.AdjustToken, limit = perPage, offset = (Math.Max(parameters.Page, 1) - 1) * perPage };
            var count = await _dataStore.ExecuteScalar<int>($"SELECT COUNT(*) FROM `AdjustEventLog` WHERE {IN_RANGE}", args);
            var events = await _dataStore.Query<AdjustEventLog>($"SELECT * FROM `AdjustEventLog` WHERE {IN_RANGE} ORDER BY `Id` LIMIT @limit OFFSET @offset", args);
            // PageCount rounds up: 101 events at 50 per page give (101 + 49) / 50 = 3 pages.
            return new TotalsBase<AdjustEventLog> { Count = count, PageCount = (count + perPage - 1) / perPage, Data = events.ToList() };
        }

        // Events that were neither sent nor kept back, and carry the device data Adjust needs.
        public Task<IEnumerable<AdjustEventLog>> GetUnsubmittedEvents(AdjustEventCallbackRequest request)
        {
            return _dataStore.Query<AdjustEventLog>(
                $"SELECT * FROM `AdjustEventLog` WHERE {IN_RANGE} AND `IsSubmitted` = 0 AND `IsPending` = 0 AND (`DeviceAdsId` IS NOT NULL OR `DeviceId` IS NOT NULL) ORDER BY `Id`",
                new { request.From, request.To, request.AdjustToken });
        }
    }
}
