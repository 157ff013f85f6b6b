/*
 * Holds one page of sharing history with its paging data: the current page, the page size, the
 * total number of pages and the total row count.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.BenefitsSharing
{
    public class ShareBenefitsHistoryDTO
    {
        public int CurrentPage { get; set; }
        public int PerPage { get; set; }
        public int TotalPages { get; set; }
        public int Count { get; set; }
        public List<BenefitsHistoryDto> BenefitsHistoryDto { get; set; }
    }
}
