/*
 * Reads the temporary suspension history of a line and picks the latest request by request date.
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
    public class LineTempSuspensionRepository : BaseRepository<LineTempSuspension>, ILineTempSuspensionRepository
    {
        public LineTempSuspensionRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<LineTempSuspension> GetLastSuspension(string phoneNumber)
        {
            // Only deactivation requests count. RequestDate decides first and Id breaks ties, so
            // of two requests on the same date the one inserted later wins.
            return _dataStore.QueryFirstOrDefault<LineTempSuspension>("SELECT * FROM `LineTempSuspension` WHERE `PhoneNumber` = @phoneNumber AND `OperateType` = @operateType ORDER BY `RequestDate` DESC, `Id` DESC LIMIT 1", new { phoneNumber, operateType = LineOperateType.Deactivate });
        }

        public Task<LineTempSuspension> GetLastStatus(string msisdn)
        {
            // Unlike GetLastSuspension, any operate type counts, so this returns the line's most
            // recent request of any kind.
            return _dataStore.QueryFirstOrDefault<LineTempSuspension>("SELECT * FROM `LineTempSuspension` WHERE `PhoneNumber` = @msisdn ORDER BY `RequestDate` DESC, `Id` DESC LIMIT 1", new { msisdn });
        }
    }
}
