/*
 * Region list response that adds Items to BaseResponse.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class RegionResponse : BaseResponse
    {
        public List<DingRegion> Items { get; set; }
    }
}
