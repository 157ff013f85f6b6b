/*
 * Adds one lookup that returns a single EarlyAccessCode for a phone number. The entity comes from
 * TorroRex.Entities.Database.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IEarlyAccessCodeRepository : IBaseRepository<EarlyAccessCode>
    {
        Task<EarlyAccessCode> GetLatest(string phoneNumber);
    }
}
