using TorroRex.Entities.Database;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IOutgoingLogEntryRepository : IBaseRepository<OutgoingLogEntry>
    {
    }
}
