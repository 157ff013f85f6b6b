/*
 * A page of Products together with total page and item counts.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.DToneModels
{
    public class DToneProducts
    {
        public List<Products> Products { get; set; }
        public int PagesCount { get; set; }
        public int TotalItemsCount { get; set; }
    }
}
