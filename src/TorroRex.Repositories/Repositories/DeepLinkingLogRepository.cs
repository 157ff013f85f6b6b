/*
 * Gives DeepLinkingLog rows the generic BaseRepository operations and adds nothing.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class DeepLinkingLogRepository : BaseRepository<DeepLinkingLog>, IDeepLinkingLogRepository
    {
        public DeepLinkingLogRepository(IDataStore dataStore) : base(dataStore)
        {
        }
    }
}
