/*
 * Stores promissory notes with an added date and finds them by client, MSISDN, status, order or
 * reference. Most single-row lookups order by Id descending, so the newest note wins when a client
 * or number has several. The reference lookup and the client-or-number list do not order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class PromissoryNoteRepository : BaseRepository<PromissoryNote>, IPromissoryNoteRepository
    {
        public PromissoryNoteRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public override Task<PromissoryNote> Add(PromissoryNote entity)
        {
            // AddedDate is always overwritten with UTC now before the base Add, whatever the
            // caller set.
            entity.AddedDate = DateTime.UtcNow;
            return base.Add(entity);
        }

        public Task<PromissoryNote> GetByClientId(int clientId, PromissoryNoteStatus status)
        {
            // Among the client's notes in this status, the highest Id wins.
            return _dataStore.QueryFirstOrDefault<PromissoryNote>("SELECT * FROM `PromissoryNote` WHERE `ClientId` = @clientId AND `Status` = @status ORDER BY `Id` DESC LIMIT 1", new { clientId, status });
        }

        public Task<PromissoryNote> GetPromissoryByClientMsisdn(string msisdn)
        {
            // Matches on MSISDN alone, under any client and in any status.
            return _dataStore.QueryFirstOrDefault<PromissoryNote>("SELECT * FROM `PromissoryNote` WHERE `MSISDN` = @msisdn ORDER BY `Id` DESC LIMIT 1", new { msisdn });
        }

        public Task<PromissoryNote> Get(string referenceId)
        {
            // Without ORDER BY, if several notes share the reference, the query does not fix which
            // one comes back.
            return _dataStore.QueryFirstOrDefault<PromissoryNote>("SELECT * FROM `PromissoryNote` WHERE `ReferenceId` = @referenceId LIMIT 1", new { referenceId });
        }

        public Task<IEnumerable<PromissoryNote>> GetPromissoryByClientIdOrMsisdn(int clientId, string msisdn)
        {
            // The OR returns the client's notes on any number plus the number's notes under any
            // client, in no set order.
            return _dataStore.Query<PromissoryNote>("SELECT * FROM `PromissoryNote` WHERE `ClientId` = @clientId OR `MSISDN` = @msisdn", new { clientId, msisdn });
        }

        public Task<PromissoryNote> GetPromissoryByMsisdnAndClientId(string msisdn, int clientId, PromissoryNoteStatus status)
        {
            // Adds a status filter to the number-and-client match. The overload without status
            // accepts any status.
            return _dataStore.QueryFirstOrDefault<PromissoryNote>("SELECT * FROM `PromissoryNote` WHERE `MSISDN` = @msisdn AND `ClientId` = @clientId AND `Status` = @status ORDER BY `Id` DESC LIMIT 1", new { msisdn, clientId, status });
        }

        public Task<PromissoryNote> GetPromissoryByMsisdnClientIdAndOrderId(string msisdn, int clientId, string otoOrderId)
        {
            // OtoOrderId narrows the match to one order's note, newest first.
            return _dataStore.QueryFirstOrDefault<PromissoryNote>("SELECT * FROM `PromissoryNote` WHERE `MSISDN` = @msisdn AND `ClientId` = @clientId AND `OtoOrderId` = @otoOrderId ORDER BY `Id` DESC LIMIT 1", new { msisdn, clientId, otoOrderId });
        }

        public Task<PromissoryNote> GetPromissoryByMsisdnAndClientId(string msisdn, int clientId)
        {
            return _dataStore.QueryFirstOrDefault<PromissoryNote>("SELECT * FROM `PromissoryNote` WHERE `MSISDN` = @msisdn AND `ClientId` = @clientId ORDER BY `Id` DESC LIMIT 1", new { msisdn, clientId });
        }

        public Task UpdateStatus(string referenceId, PromissoryNoteStatus status)
        {
            // Every note sharing the reference gets the new status.
            return _dataStore.Execute("UPDATE `PromissoryNote` SET `Status` = @status WHERE `ReferenceId` = @referenceId", new { referenceId, status });
        }
    }
}
