using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Dtone
{
    public class DToneProducts
    {
        public List<Products> Products { get; set; }
        public int PagesCount { get; set; }
        public int TotalItemsCount { get; set; }
    }
}
