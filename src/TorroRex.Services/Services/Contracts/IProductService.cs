/*
 * Admin product management and mobile product reads. GetAll takes the base WebParameters while
 * GetTotals takes ProductParameters, and the mobile list and detailed view take a service
 * language.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.ProductModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IProductService
    {
        Task<BaseListResponse<ProductDTO>> GetAll(WebParameters parameters);
        Task<ProductDTO> Get(int id);
        Task Delete(int id);
        Task<ProductDTO> Create(CreateProductRequest request);
        Task Update(UpdateProductRequest request);
        Task<BaseListResponse<ProductView>> GetProductsList(ServiceLanguage language);
        Task<DetailedProduct> GetDetailed(int id, ServiceLanguage language);
        Task<TotalsBase> GetTotals(ProductParameters parameters);
    }
}
