/*
 * Looks up national IDs in the BlacklistedNationalID table. It can list every row in Id order,
 * fetch one row by national ID, or answer whether an ID appears at all.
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
    public class BlacklistedNationalIDRepository : BaseRepository<BlacklistedNationalID>, IBlacklistedNationalIDRepository
    {
        public BlacklistedNationalIDRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<BlacklistedNationalID>> Get()
        {
            return _dataStore.Query<BlacklistedNationalID>("SELECT * FROM `BlacklistedNationalID` ORDER BY `Id`");
        }

        public Task<BlacklistedNationalID> GetByNationalId(string nationalId)
        {
            return _dataStore.QueryFirstOrDefault<BlacklistedNationalID>("SELECT * FROM `BlacklistedNationalID` WHERE `NationalId` = @nationalId", new { nationalId });
        }

        public async Task<bool> IsBlackListed(string nationalId)
        {
            // Counts the matching rows, so the answer is true when at least one exists. An ID
            // listed twice is still reported as blacklisted.
            return await _dataStore.ExecuteScalar<int>("SELECT COUNT(*) FROM `BlacklistedNationalID` WHERE `NationalId` = @nationalId", new { nationalId }) > 0;
        }
    }
}
