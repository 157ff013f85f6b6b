/*
 * Serves carousel entries. Filtered listing and totals go through the base repository with the
 * caller's CarouselParameters, and a direct query returns the active entries of one type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class CarouselEntityRepository : BaseRepository<CarouselEntity>, ICarouselEntityRepository
    {
        public CarouselEntityRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<CarouselEntity>> GetAllFiltered(CarouselParameters parameters)
        {
            return GetAll(parameters);
        }

        public Task<IEnumerable<CarouselEntity>> GetActive(CarouselType type)
        {
            // Only rows with IsActive = 1 and the given type return, in ascending Id order. The
            // enum value is passed as the parameter.
            return _dataStore.Query<CarouselEntity>("SELECT * FROM `CarouselEntity` WHERE `Type` = @type AND `IsActive` = 1 ORDER BY `Id`", new { type });
        }

        public Task<TotalsBase> GetCarouselTotals(CarouselParameters parameters)
        {
            // Totals are counted on the Id column, using the same parameters the filtered list
            // takes.
            return GetTotals<CarouselParameters, TotalsBase>(parameters, "Id");
        }
    }
}
