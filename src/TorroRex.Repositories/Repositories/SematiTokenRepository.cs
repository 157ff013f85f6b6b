/*
 * Exposes only the generic BaseRepository operations for SematiToken rows and adds no custom
 * queries.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    // The tokens Semati handed back for activation transactions.
    public class SematiTokenRepository : BaseRepository<SematiToken>, ISematiTokenRepository
    {
        public SematiTokenRepository(IDataStore dataStore) : base(dataStore)
        {
        }
    }
}
