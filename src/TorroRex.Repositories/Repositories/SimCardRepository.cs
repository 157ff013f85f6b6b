/*
 * Finds the stored SIM card record matching a given ICCID and MSISDN together.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.API.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class SimCardRepository : BaseRepository<SimCard>, ISimCardRepository
    {
        public SimCardRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<SimCard> GetSimCardInfo(SimCardInfoModel simCard)
        {
            // Both values must match the same row, so a card stored under another number gives the
            // default. simCard must not be null, because its fields are read to build the
            // arguments.
            return _dataStore.QueryFirstOrDefault<SimCard>("SELECT * FROM `SimCard` WHERE `ICCID` = @ICCID AND `MSISDN` = @MSISDN LIMIT 1", new { simCard.ICCID, simCard.MSISDN });
        }
    }
}
