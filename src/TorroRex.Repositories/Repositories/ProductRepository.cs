/*
 * Product data access that hides soft-deleted products from the list, barcode and cart lookups. It
 * soft-deletes by setting IsDeleted instead of removing the row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ProductRepository : BaseRepository<Product>, IProductRepository
    {
        public ProductRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // Deleted products stay in the table, out of every list.
        public override Task<IEnumerable<Product>> GetAll()
        {
            return _dataStore.Query<Product>("SELECT * FROM `Product` WHERE `IsDeleted` = 0");
        }

        public Task SoftDelete(Product product)
        {
            // The entity is flagged in memory as well; the UPDATE reads only its Id.
            product.IsDeleted = true;
            return _dataStore.Execute("UPDATE `Product` SET `IsDeleted` = 1 WHERE `Id` = @Id", product);
        }

        public Task<IEnumerable<Product>> GetByBarcodes(IEnumerable<string> barcodes)
        {
            // ToArray turns the barcodes into the IN list. A null argument throws in ToArray
            // before any query runs.
            return _dataStore.Query<Product>("SELECT * FROM `Product` WHERE `IsDeleted` = 0 AND `Barcode` IN @barcodes", new { barcodes = barcodes.ToArray() });
        }

        public Task<IEnumerable<Product>> GetCartItems(IEnumerable<int> productIds)
        {
            // Ids that are unknown or deleted are simply absent, so fewer products than ids can
            // come back. Repeated ids still give each product once.
            return _dataStore.Query<Product>("SELECT * FROM `Product` WHERE `IsDeleted` = 0 AND `Id` IN @ids", new { ids = productIds.ToArray() });
        }
    }
}
