/*
 * Returns every ChangePlanEligibility row for an offering id. Callers treat these rows as the
 * plans that offering cannot move to.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ChangePlanEligibilityRepository : BaseRepository<ChangePlanEligibility>, IChangePlanEligibilityRepository
    {
        public ChangePlanEligibilityRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<ChangePlanEligibility>> GetInEligiblePlans(string offeringId)
        {
            // Without an ORDER BY, row order is not fixed. An unknown offering gives an empty
            // list.
            return _dataStore.Query<ChangePlanEligibility>("SELECT * FROM `ChangePlanEligibility` WHERE `OfferingId` = @offeringId", new { offeringId });
        }
    }
}
