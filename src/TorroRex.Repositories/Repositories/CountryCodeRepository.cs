/*
 * Gives CountryCode rows the generic BaseRepository operations over the injected IDataStore and
 * adds no queries of its own.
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
    public class CountryCodeRepository : BaseRepository<CountryCode>, ICountryCodeRepository
    {
        /// <summary>
        /// Hands the data store to BaseRepository, whose _dataStore field is what queries in these
        /// repositories run through.
        /// </summary>
        public CountryCodeRepository(IDataStore dataStore) : base(dataStore)
        {
        }

    }
}
