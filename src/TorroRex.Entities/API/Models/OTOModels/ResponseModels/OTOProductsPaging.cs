/*
 * Extends BaseOTORequest with paging settings that default to page 1 with 100 items per page.
 */
using TorroRex.Entities.API.Models.OTOModels.RequestModels;

namespace TorroRex.Entities.API.Models.OTOModels.ResponseModels
{
    public class OTOProductsPaging : BaseOTORequest
    {
        public int Page { get; set; } = 1;
        public int PerPage { get; set; } = 100;
    }
}
