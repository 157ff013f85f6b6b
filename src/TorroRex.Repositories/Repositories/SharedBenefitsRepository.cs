/*
 * Reads shared benefit records by id through the base class.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class SharedBenefitsRepository : BaseRepository<SharedBenefits>, ISharedBenefitsRepository
    {
        public SharedBenefitsRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        /// <summary>
        /// This is a thin wrapper over the base Find by primary key.
        /// </summary>
        public Task<SharedBenefits> GetById(int id)
        {
            return Find(id);
        }
    }
}
