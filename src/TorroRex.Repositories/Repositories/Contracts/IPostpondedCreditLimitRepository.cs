/*
 * Adds one query listing PostpondedCreditLimit records for a given PostpondedCreditLimitStatus,
 * which comes from the OfferingServices models namespace.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.OfferingServices;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IPostpondedCreditLimitRepository : IBaseRepository<PostpondedCreditLimit>
    {
        Task<IEnumerable<PostpondedCreditLimit>> GetReadyRecords(PostpondedCreditLimitStatus status);
    }
}
