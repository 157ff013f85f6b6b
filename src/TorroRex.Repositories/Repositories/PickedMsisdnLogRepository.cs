/*
 * Stores and reads picked-number log rows. A write stamps the creator, the UTC time and a hash
 * before passing the entity to the base Add. A read returns the newest picked row for a number and
 * client.
 */
using System;
using System.Threading.Tasks;
using TorroRex.Common.Helpers;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class PickedMsisdnLogRepository : BaseRepository<PickedMsisdnLog>, IPickedMsisdnLogRepository
    {
        public PickedMsisdnLogRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<PickedMsisdnLog> Add(PickedMsisdnLog entity, Guid createdBy)
        {
            // The hash takes ClientId, the creator Guid, Msisdn and the tier text. Set these
            // before calling; any change made to them afterwards leaves HashValue computed from
            // the old values.
            entity.CreatedBy = createdBy.ToString();
            entity.CreatedDate = DateTime.UtcNow;
            entity.HashValue = EncryptionHelper.PickedNumberHash(entity.ClientId, createdBy, entity.Msisdn, entity.NumberTier.ToString());
            return Add(entity);
        }

        public Task<PickedMsisdnLog> GetPickedByMsisdnAndClientId(string msisdn, int clientId)
        {
            // IsPick = 1 with ORDER BY Id DESC keeps only the highest-Id picking row of that
            // number and client.
            return _dataStore.QueryFirstOrDefault<PickedMsisdnLog>("SELECT * FROM `PickedMsisdnLog` WHERE `Msisdn` = @msisdn AND `ClientId` = @clientId AND `IsPick` = 1 ORDER BY `Id` DESC LIMIT 1", new { msisdn, clientId });
        }
    }
}
