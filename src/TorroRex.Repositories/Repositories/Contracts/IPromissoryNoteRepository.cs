using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IPromissoryNoteRepository
    {
        Task<PromissoryNote> GetByClientId(int clientId, PromissoryNoteStatus status);
    }
}
