using System.Data;

namespace TorroRex.Repositories.Base.Contracts
{
    public interface IUnitOfWork
    {
        void Begin(IsolationLevel isolationLevel);
        void Commit();
        void Rollback();
    }
}
