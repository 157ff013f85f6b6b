/*
 * Looks up an interest by either of its two names with one parameterized query; all other data
 * access comes from the base repository.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class InterestRepository : BaseRepository<Interest>, IInterestRepository
    {
        public InterestRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<Interest> Get(string nameEN, string nameAR)
        {
            // A match on either name is enough, and with no ORDER BY the database decides which of
            // several matching rows comes back.
            return _dataStore.QueryFirstOrDefault<Interest>("SELECT * FROM `Interest` WHERE `NameEN` = @nameEN OR `NameAR` = @nameAR LIMIT 1", new { nameEN, nameAR });
        }
    }
}
