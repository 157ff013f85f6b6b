/*
 * Declares links between primary and secondary client lines, found by either client id or by
 * subscriber number, on top of IBaseRepository.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface ISecondaryLineRepository : IBaseRepository<SecondaryLine>
    {
        Task<SecondaryLine> Get(int primaryClientId, int secondaryClientId);
        Task<IEnumerable<SecondaryLine>> GetByPrimaryClient(int primaryClientId);
        Task<IEnumerable<SecondaryLine>> GetBySecondaryClient(int secondaryClientId);
        Task<IEnumerable<SecondaryLine>> GetBySecondaryMSISDN(string msisdn);
        /// <summary>
        /// Combines the primary client id with the secondary number, so the same number can be
        /// looked up under one primary client only.
        /// </summary>
        Task<SecondaryLine> GetByMSISDN(int primaryClientId, string msisdn);
    }
}
