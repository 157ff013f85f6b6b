/*
 * Declares the carousel management contract: filtered listing and totals over the same parameters,
 * fetch and delete by id, update and add, reads of active mobile entries by carousel type and
 * language, referenced objects per type, and the list of types.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.CarouselModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface ICarouselEntityService
    {
        Task<BaseListResponse<CarouselListViewEntity>> GetAll(CarouselParameters parameters);
        Task<CarouselEntityDetailsView> Update(CarouselEntityEdit newDetails, int? modifiedBy);
        Task<BaseListResponse<CarouselEntityDetailsView>> AddCarousel(AddCarouselRequestDTO details, int? addedBy);
        Task<BaseListResponse<MobileCarouselEntity>> GetActive(CarouselType type, ServiceLanguage language);
        Task Delete(int id);
        Task<TotalsBase> GetCarouselTotals(CarouselParameters parameters);
        Task<CarouselEntityDetailsView> Get(int id);
        Task<BaseListResponse<ReferencedObjectDto>> GetReferencedObjects(CarouselType type);
        /// <summary>
        /// The only synchronous member here; it takes no arguments and returns the type list
        /// directly.
        /// </summary>
        BaseListResponse<CarouselTypeDto> GetTypes();
    }
}
