/*
 * Reads postponed credit limit records that have reached their ready date in a given status.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.OfferingServices;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class PostpondedCreditLimitRepository : BaseRepository<PostpondedCreditLimit>, IPostpondedCreditLimitRepository
    {
        public PostpondedCreditLimitRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // The records of the status whose date has come.
        public Task<IEnumerable<PostpondedCreditLimit>> GetReadyRecords(PostpondedCreditLimitStatus status)
        {
            // The status is sent as its int value. Due time is compared with the database's
            // UTC_TIMESTAMP(), not the application clock, so ReadyDate must be stored in UTC. Rows
            // come in Id order.
            return _dataStore.Query<PostpondedCreditLimit>("SELECT * FROM `PostpondedCreditLimit` WHERE `Status` = @status AND `ReadyDate` <= UTC_TIMESTAMP() ORDER BY `Id`", new { status = (int)status });
        }
    }
}
