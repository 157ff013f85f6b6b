/*
 * Response wrapper whose constructors always leave Items as a non-null, materialized list.
 */
using System.Collections.Generic;
using System.Linq;

namespace TorroRex.Entities.API.Models.Base
{
    public class BaseListResponse<T>
    {
        public IEnumerable<T> Items { get; set; }

        public BaseListResponse()
        {
            Items = new List<T>();
        }

        public BaseListResponse(IEnumerable<T> items)
        {
            // ToList runs a lazy query once, at construction; null input gives an empty list.
            Items = items?.ToList() ?? new List<T>();
        }
    }
}
