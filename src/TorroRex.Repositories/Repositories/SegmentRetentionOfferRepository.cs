/*
 * Maps segment offerings to retention offerings in both directions: from many segment ids to their
 * rows, and from one retention id to one row.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class SegmentRetentionOfferRepository : BaseRepository<SegmentRetentionOffer>, ISegmentRetentionOfferRepository
    {
        public SegmentRetentionOfferRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        /// <summary>
        /// Matches rows whose SegmentOfferId appears in the list, which is bound as one parameter
        /// for the IN clause. Several rows can share a segment id.
        /// </summary>
        public Task<IEnumerable<SegmentRetentionOffer>> GetBySegmentOfferingIdsAsync(List<string> segmentOfferingIds)
        {
            return _dataStore.Query<SegmentRetentionOffer>("SELECT * FROM `SegmentRetentionOffer` WHERE `SegmentOfferId` IN @segmentOfferingIds", new { segmentOfferingIds });
        }

        /// <summary>
        /// LIMIT 1 without ordering, so if several rows share the retention id, an arbitrary one is
        /// returned.
        /// </summary>
        public Task<SegmentRetentionOffer> GetByRetntionOfferingIdAsync(string retentionOfferingId)
        {
            return _dataStore.QueryFirstOrDefault<SegmentRetentionOffer>("SELECT * FROM `SegmentRetentionOffer` WHERE `RetentionOfferId` = @retentionOfferingId LIMIT 1", new { retentionOfferingId });
        }
    }
}
