/*
 * Wraps a list of product descriptions returned together.
 */
using System.Collections.Generic;
using TorroRex.Entities.Database.Models.Ding;

namespace TorroRex.Entities.API.Models.DingModels
{
    public class ProductDescriptionResponseDTO
    {
        public List<DingProductDescription> Descriptions { get; set; }
    }
}
