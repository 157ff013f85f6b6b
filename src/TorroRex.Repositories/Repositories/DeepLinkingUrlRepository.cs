/*
 * Maps a page name to its deep linking URL row, on top of the generic BaseRepository operations.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class DeepLinkingUrlRepository : BaseRepository<DeepLinkingUrl>, IDeepLinkingUrlRepository
    {
        public DeepLinkingUrlRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<DeepLinkingUrl> GetByPage(string page)
        {
            // There is no ORDER BY, so if several rows share a page, the database decides which
            // one LIMIT 1 returns.
            return _dataStore.QueryFirstOrDefault<DeepLinkingUrl>("SELECT * FROM `DeepLinkingUrl` WHERE `Page` = @page LIMIT 1", new { page });
        }
    }
}
