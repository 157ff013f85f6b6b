/*
 * Describes one product with its title, description, price, cover photo URL and a sequence of
 * photos given as ImageDTO id and URL pairs.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.ProductModels
{
    public class DetailedProduct
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public IEnumerable<ImageDTO> Photos { get; set; }
        public decimal Price { get; set; }
        public string CoverPhotoUrl { get; set; }
    }
}
