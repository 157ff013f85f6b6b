using System.Data;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Base.Contracts
{
    public interface IUnitOfWork
    {
        ISessionTokenRepository SessionTokenRepository { get; }
        IUserRepository UserRepository { get; }
        IUserClaimRepository UserClaimRepository { get; }
        void Begin(IsolationLevel isolationLevel);
        void Commit();
        void Rollback();
    }
}
