/*
 * Wraps the list of product DTOs returned for a product query.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.DingModels
{
    public class ProductResponseDto
    {
        public List<DingProductDto> Products { get; set; }
    }
}
