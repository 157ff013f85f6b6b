/*
 * Response listing mobile number categories together with the tier marked as the default vanity
 * level.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.MappingModels
{
    public class NumberCategoryMobileResponseDTO
    {
        public TorroRex.Entities.Enums.NumberTiers DefaultVanityLevel { get; set; }
        public List<NumberCategoryMobileDto> Categories { get; set; }
    }
}
