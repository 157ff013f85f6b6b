/*
 * Looks up nationalities by their own id or by the Semati id, which may arrive either as a number
 * or as text.
 */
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
            // Delegates to the base Find by primary key.
            return Find(id);
        }

        public Task<Nationality> GetBySematiNationalityId(int sematiNationalityId)
        {
            return _dataStore.QueryFirstOrDefault<Nationality>("SELECT * FROM `Nationality` WHERE `SematiNationalityId` = @sematiNationalityId LIMIT 1", new { sematiNationalityId });
        }

        public Task<Nationality> GetBySematiNationalityId(string sematiNationalityId)
        {
            // Text that int.TryParse rejects, such as "abc" or null, yields an already completed
            // null result and runs no query. "12" is looked up as 12.
            return int.TryParse(sematiNationalityId, out var id) ? GetBySematiNationalityId(id) : Task.FromResult<Nationality>(null);
        }
    }
}
