/*
 * Mapping query with optional active and discount flags; null leaves a flag unset.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.WebParams
{
    public class NumberCategoryMappingParameters : WebParameters
    {
        public bool? IsActive { get; set; }
        public bool? hasDiscount { get; set; }
    }
}
