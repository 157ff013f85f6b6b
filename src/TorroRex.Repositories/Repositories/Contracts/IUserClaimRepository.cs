/*
 * Declares user claim storage, with a lookup by user id that can include deleted claims.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IUserClaimRepository : IBaseRepository<UserClaim>
    {
        Task<IEnumerable<UserClaim>> Get(int userId, bool includeDeleted);
    }
}
