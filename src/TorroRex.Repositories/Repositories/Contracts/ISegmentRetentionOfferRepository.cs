/*
 * Declares retention offers tied to segment offerings: a batch lookup over a list of segment
 * offering ids, and a single lookup by retention offering id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface ISegmentRetentionOfferRepository : IBaseRepository<SegmentRetentionOffer>
    {
        /// <summary>
        /// Takes a list, so one call covers many segment offering ids.
        /// </summary>
        Task<IEnumerable<SegmentRetentionOffer>> GetBySegmentOfferingIdsAsync(List<string> segmentOfferingIds);
        Task<SegmentRetentionOffer> GetByRetntionOfferingIdAsync(string retentionOfferingId);
    }
}
