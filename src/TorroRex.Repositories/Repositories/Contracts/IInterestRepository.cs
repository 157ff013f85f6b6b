/*
 * Adds one lookup that finds a single Interest by its nameEN and nameAR pair.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IInterestRepository : IBaseRepository<Interest>
    {
        Task<Interest> Get(string nameEN, string nameAR);
    }
}
