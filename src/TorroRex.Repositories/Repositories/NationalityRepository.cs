using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class NationalityRepository : BaseRepository<Nationality>, INationalityRepository
    {
        public NationalityRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<Nationality> GetNationality(int id)
        {
            return Find(id);
        }
    }
}
