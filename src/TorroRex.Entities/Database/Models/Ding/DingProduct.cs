/*
 * Product identified by provider and SKU code, with display text, benefits, region, and Minimum
 * and Maximum DingPrice bounds.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class DingProduct
    {
        public string ProviderCode { get; set; }
        public string SkuCode { get; set; }
        public string LocalizationKey { get; set; }
        public string DefaultDisplayText { get; set; }
        public string Benefits { get; set; }
        public string RegionCode { get; set; }
        public DingPrice Minimum { get; set; }
        public DingPrice Maximum { get; set; }
    }
}
