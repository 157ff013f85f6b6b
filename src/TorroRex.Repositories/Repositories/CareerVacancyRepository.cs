/*
 * Lists career vacancies through the base repository's parameter-driven GetAll. It fills in a
 * default sort first when the caller asked for newest-first and gave no sort.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class CareerVacancyRepository : BaseRepository<CareerVacancy>, ICareerVacancyRepository
    {
        public CareerVacancyRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // Without a sort asked for, the newest vacancies come first when newestFirst is set.
        public Task<IEnumerable<CareerVacancy>> GetAll(CareerVacancyParameters parameters, bool newestFirst)
        {
            // Only an explicit null or empty Sort triggers the default, so a caller's own sort
            // always wins.
            if (newestFirst && string.IsNullOrEmpty(parameters?.Sort))
            {
                // A null parameters object is replaced only on the newest-first path. Otherwise
                // null is passed on unchanged.
                parameters ??= new CareerVacancyParameters();
                // This changes the caller's object: for example, Sort "" becomes "Id" with SortDir
                // "DESC", and the object keeps those values afterwards.
                parameters.Sort = "Id";
                parameters.SortDir = "DESC";
            }
            return GetAll<CareerVacancyParameters>(parameters);
        }
    }
}
