/*
 * Declares user storage with two lookups: by password reset token and by email.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IUserRepository : IBaseRepository<User>
    {
        Task<User> Get(string passwordResetToken);
        /// <summary>
        /// The bool parameter gives this overload a signature distinct from Get(string
        /// passwordResetToken).
        /// </summary>
        Task<User> Get(string email, bool byEmail);
    }
}
