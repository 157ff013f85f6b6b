/*
 * Adds a list of OTOProduct entries to the shared BaseOTOResponse fields.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.OTOModels.ResponseModels
{
    public class ProductsResponse : BaseOTOResponse
    {
        public List<OTOProduct> Products { get; set; }
    }
}
