/*
 * Adds national id blacklist queries to the base repository: a full list, one record by national
 * id, and a yes/no check.
 */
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
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IBlacklistedNationalIDRepository : IBaseRepository<BlacklistedNationalID>
    {
        Task<IEnumerable<BlacklistedNationalID>> Get();
        Task<BlacklistedNationalID> GetByNationalId(string nationalId);
        /// <summary>
        /// Returns only a bool, for callers that need the answer without the record that
        /// GetByNationalId returns.
        /// </summary>
        Task<bool> IsBlackListed(string nationalId);
    }
}
