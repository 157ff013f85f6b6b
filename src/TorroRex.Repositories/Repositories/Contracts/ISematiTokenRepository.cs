/*
 * Exposes SematiToken storage through the shared IBaseRepository operations only.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface ISematiTokenRepository : IBaseRepository<SematiToken>
    {
    }
}
