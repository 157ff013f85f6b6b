/*
 * Gives listing totals as an item count and a page count. The generic form also carries the listed
 * items in Data.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.Base
{
    public class TotalsBase
    {
        public int Count { get; set; }
        public int PageCount { get; set; }
    }

    public class TotalsBase<T> : TotalsBase
    {
        public List<T> Data { get; set; }
    }
}
