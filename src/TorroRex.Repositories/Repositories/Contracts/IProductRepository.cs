/*
 * Adds product operations: a soft delete that takes the whole Product, and list lookups by a set
 * of barcodes or by a set of product ids for cart items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IProductRepository : IBaseRepository<Product>
    {
        Task SoftDelete(Product product);
        Task<IEnumerable<Product>> GetByBarcodes(IEnumerable<string> barcodes);
        Task<IEnumerable<Product>> GetCartItems(IEnumerable<int> productIds);
    }
}
