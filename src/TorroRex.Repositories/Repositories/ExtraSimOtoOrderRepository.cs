/*
 * Manages the extra SIM rows tied to an order. It finds recently failed activations, lists, reads
 * or deletes the rows of an order, and returns the newest row for a number. FindByOtoOrderId and
 * FindByOrderId both filter on the same OtoOrderId column.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ExtraSimOtoOrderRepository : BaseRepository<ExtraSimOtoOrder>, IExtraSimOtoOrderRepository
    {
        public ExtraSimOtoOrderRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // Extra SIMs whose activation failed within the last days.
        public Task<IEnumerable<ExtraSimOtoOrder>> GetFailedExtraSims(int numberOfDays)
        {
            // COALESCE uses ModifiedDate when it is set and AddedDate otherwise. With numberOfDays
            // = 7, a failed row last changed 3 days ago is returned, one changed 10 days ago is
            // not. The window is measured against UTC_TIMESTAMP.
            return _dataStore.Query<ExtraSimOtoOrder>("SELECT * FROM `ExtraSimOtoOrder` WHERE `ActivationStatus` = @failed AND COALESCE(`ModifiedDate`, `AddedDate`) >= UTC_TIMESTAMP() - INTERVAL @numberOfDays DAY", new { failed = SimActivationStatus.Failed, numberOfDays });
        }

        public Task DeleteExtraSimOrder(int otoOrderId)
        {
            // Deletes every row for the order, not just one.
            return _dataStore.Execute("DELETE FROM `ExtraSimOtoOrder` WHERE `OtoOrderId` = @otoOrderId", new { otoOrderId });
        }

        public Task<IEnumerable<ExtraSimOtoOrder>> FindByOtoOrderId(int otoOrderId)
        {
            // Returns all rows for the order in ascending Id order.
            return _dataStore.Query<ExtraSimOtoOrder>("SELECT * FROM `ExtraSimOtoOrder` WHERE `OtoOrderId` = @otoOrderId ORDER BY `Id`", new { otoOrderId });
        }

        public Task<ExtraSimOtoOrder> Get(string msisdn)
        {
            // The highest Id wins when a number appears in several rows.
            return _dataStore.QueryFirstOrDefault<ExtraSimOtoOrder>("SELECT * FROM `ExtraSimOtoOrder` WHERE `MSISDN` = @msisdn ORDER BY `Id` DESC LIMIT 1", new { msisdn });
        }

        public Task<ExtraSimOtoOrder> FindByOrderId(int orderId)
        {
            // Ascending Id with LIMIT 1 returns the oldest row for the order, while the call above
            // returns all of them.
            return _dataStore.QueryFirstOrDefault<ExtraSimOtoOrder>("SELECT * FROM `ExtraSimOtoOrder` WHERE `OtoOrderId` = @orderId ORDER BY `Id` LIMIT 1", new { orderId });
        }
    }
}
