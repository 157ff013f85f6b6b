using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class CurrentClientPlanRepository : BaseRepository<CurrentClientPlan>, ICurrentClientPlanRepository
    {
        public CurrentClientPlanRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<CurrentClientPlan> GetCurrentClientPlan(string phoneNumber, string offeringId)
        {
            return _dataStore.QueryFirstOrDefault<CurrentClientPlan>(
                "SELECT * FROM `CurrentClientPlan` WHERE `PhoneNumber` = @phoneNumber AND `OfferingId` = @offeringId ORDER BY `Id` DESC LIMIT 1",
                new { phoneNumber, offeringId });
        }
    }
}
