/*
 * Request body carrying a list of NumberCategoryMappingDto entries; the list is empty rather than
 * null by default.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.MappingModels
{
    public class NumberCategoryMappingRequest
    {
        public List<NumberCategoryMappingDto> Mappings { get; set; } = new List<NumberCategoryMappingDto>();
    }
}
