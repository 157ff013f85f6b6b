/*
 * Product list response that adds Items to BaseResponse.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class DingProducts : BaseResponse
    {
        public List<DingProduct> Items { get; set; }
    }
}
