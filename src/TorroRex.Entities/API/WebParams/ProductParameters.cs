/*
 * Product query with an optional IsDeleted flag, null unless set.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.WebParams
{
    public class ProductParameters : WebParameters
    {
        public bool? IsDeleted { get; set; }
    }
}
