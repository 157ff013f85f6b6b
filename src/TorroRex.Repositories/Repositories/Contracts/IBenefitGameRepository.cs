/*
 * Stores GameConfiguration through the base repository. It adds a lookup by benefit id and a grid
 * listing shaped by BenefitGameParameters, whose rows are BenefitGameGridView rather than the
 * stored type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.GamingModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IBenefitGameRepository : IBaseRepository<GameConfiguration>
    {
        Task<GameConfiguration> GetGameConfiguration(int benefitId);
        Task<IEnumerable<BenefitGameGridView>> GetGridView(BenefitGameParameters parameters);
    }
}
