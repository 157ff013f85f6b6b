/*
 * Reads roaming tariffs together with their country's GCC flag, and gets page totals through the
 * base class.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.FAQModels.Mobile;
using TorroRex.Entities.API.Models.RoamingTariffModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class RoamingTariffRepository : BaseRepository<RoamingTariff>, IRoamingTariffRepository
    {
        public RoamingTariffRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        /// <summary>
        /// This is an explicit interface implementation, so it is reachable only through
        /// IRoamingTariffRepository. The LEFT JOIN keeps tariffs with no matching country, and
        /// COALESCE reports those as 0 instead of null.
        /// </summary>
        async Task<IEnumerable<RoamingTariffGridView>> IRoamingTariffRepository.GetAll()
        {
            return await _dataStore.Query<RoamingTariffGridView>(
                "SELECT r.*, COALESCE(c.`IsGCCCountry`, 0) AS `IsGCCCountry` FROM `RoamingTariff` r LEFT JOIN `Country` c ON c.`Id` = r.`CountryId` ORDER BY r.`Id`");
        }

        /// <summary>
        /// Delegates to the base GetTotals, counting on the Id column.
        /// </summary>
        public Task<RoamingTariffTotals> GetRoamingTariffTotals(RoamingTariffParameters parameters)
        {
            return GetTotals<RoamingTariffParameters, RoamingTariffTotals>(parameters, "Id");
        }
    }
}
