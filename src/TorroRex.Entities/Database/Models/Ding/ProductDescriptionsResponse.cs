/*
 * Product-description list response that adds Items to BaseResponse.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class ProductDescriptionsResponse : BaseResponse
    {
        public List<DingProductDescription> Items { get; set; }
    }
}
