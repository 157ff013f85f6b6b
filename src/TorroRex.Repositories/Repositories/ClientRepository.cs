using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ClientRepository : BaseRepository<Client>, IClientRepository
    {
        public ClientRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<Client> Get(int id)
        {
            return Find(id);
        }
    }
}
