/*
 * Reads the most recent early access code for a phone number, on top of the generic BaseRepository
 * operations.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class EarlyAccessCodeRepository : BaseRepository<EarlyAccessCode>, IEarlyAccessCodeRepository
    {
        public EarlyAccessCodeRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<EarlyAccessCode> GetLatest(string phoneNumber)
        {
            // Newest RequestedDate first, and Id DESC breaks ties when two requests share the same
            // date.
            return _dataStore.QueryFirstOrDefault<EarlyAccessCode>("SELECT * FROM `EarlyAccessCode` WHERE `PhoneNumber` = @phoneNumber ORDER BY `RequestedDate` DESC, `Id` DESC LIMIT 1", new { phoneNumber });
        }
    }
}
