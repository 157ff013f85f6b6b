/*
 * Adds Nationality lookups by local id and by SematiNationalityId. The SematiNationalityId lookup
 * accepts the id as either an int or a string.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface INationalityRepository : IBaseRepository<Nationality>
    {
        Task<Nationality> GetNationality(int id);
        Task<Nationality> GetBySematiNationalityId(int sematiNationalityId);
        Task<Nationality> GetBySematiNationalityId(string sematiNationalityId);
    }
}
