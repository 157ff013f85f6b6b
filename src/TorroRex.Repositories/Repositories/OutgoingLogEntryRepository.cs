using TorroRex.Entities.Database;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class OutgoingLogEntryRepository : BaseRepository<OutgoingLogEntry>, IOutgoingLogEntryRepository
    {
        public OutgoingLogEntryRepository(IDataStore dataStore) : base(dataStore)
        {
        }
    }
}
