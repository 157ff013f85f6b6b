/*
 * Looks up a single user in the User table through the shared data store, either by password-reset
 * token or by email, and returns the first matching row.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class UserRepository : BaseRepository<User>, IUserRepository
    {
        public UserRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<User> Get(string passwordResetToken)
        {
            // The stored token must match exactly, so a token that no user holds gives the default
            // result instead of a user.
            return _dataStore.QueryFirstOrDefault<User>("SELECT * FROM `User` WHERE `PasswordResetToken` = @passwordResetToken", new { passwordResetToken });
        }

        public Task<User> Get(string email, bool byEmail)
        {
            // The match is on Email alone and the first matching row is taken if more than one
            // user has that email.
            return _dataStore.QueryFirstOrDefault<User>("SELECT * FROM `User` WHERE `Email` = @email", new { email });
        }
    }
}
