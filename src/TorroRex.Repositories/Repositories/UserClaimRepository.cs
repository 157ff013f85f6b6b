/*
 * Reads a user's claims from the UserClaim table through the shared data store, with soft-deleted
 * rows left out unless asked for.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class UserClaimRepository : BaseRepository<UserClaim>, IUserClaimRepository
    {
        public UserClaimRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<UserClaim>> Get(int userId, bool includeDeleted)
        {
            // When includeDeleted is true the OR holds for every row, so all of the user's claims
            // come back; when false, only rows with IsDeleted = 0 pass.
            return _dataStore.Query<UserClaim>("SELECT * FROM `UserClaim` WHERE `UserId` = @userId AND (@includeDeleted OR `IsDeleted` = 0)", new { userId, includeDeleted });
        }
    }
}
