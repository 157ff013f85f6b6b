/*
 * Declares the delivery-order contract: time slots for coordinates, coverage checks, paged cities
 * and products, and placing and updating orders. It also covers status and detail reads for SIM,
 * SIM replacement, extra SIM, junior, recharge, shop and invoice orders, a health check and an
 * msisdn change. Most detail reads keyed by a string order id also take a service language, while
 * the three reads returning OrderListMobileView take an int order id.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.OrderModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.API.Models.OTOModels.ResponseModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IDeliveryOTOService
    {
        Task<BaseListResponse<TimeSlotDTO>> GetAvailableTimeSlots(CoordinatesModel coordinates);
        Task UpdateOrder(UpdateOrderModel orderModel);
        Task<CheckCoverageDTO> CheckCoverage(CheckCoverageModel coverageModel);
        Task<BaseListResponse<CityDTO>> GetAvailableCities(OTOCitiesPaging paging);
        /// <summary>
        /// The paging argument defaults to null, so products can be requested with no arguments.
        /// </summary>
        Task<BaseListResponse<ProductDTO>> GetProducts(OTOProductsPaging paging = null);
        Task<OrderStatusView> GetOrderStatus(string orderId);
        /// <summary>
        /// Takes the stored OtoOrder and its extra SIM orders alongside the request;
        /// backupPhoneNumber may be omitted.
        /// </summary>
        Task PlaceDeliveryOrder(PlaceDeliveryOrderRequest request, OtoOrder order, IEnumerable<ExtraSimOtoOrder> extraSims, string backupPhoneNumber = "");
        Task PlaceShopDeliveryOrder(ShopPlaceDeliveryOrderRequest request, OtoOrder order);
        /// <summary>
        /// Both orderId and clientId are optional and default to null; only the language is
        /// required.
        /// </summary>
        Task<OrderDetailedMobileView> GetSIMOrderDetails(ServiceLanguage language, string orderId = null, int? clientId = null);
        Task<Entities.API.Models.OTOModels.DTO.OrderListMobileView> GetSimReplacementOrderDetails(int orderId);
        Task<Entities.API.Models.OTOModels.DTO.OrderListMobileView> GetExtraSimOrderDetails(int orderId);
        Task<Entities.API.Models.OTOModels.DTO.OrderListMobileView> GetBlueJuniorOrderDetails(int orderId);
        Task<string> GetProductSku(string name);
        Task<ERechargeOrderDetails> GetERechargeOrderDetails(ServiceLanguage language, string orderId);
        Task<ERechargeOrderDetails> GetRechargeAnyAmountOrderDetails(ServiceLanguage language, string orderId);
        Task<ShopOrderDetails> GetShopOrderDetails(ServiceLanguage serviceLanguage, string associatedOrderId, int clientId);
        Task<Entities.API.Models.OTOModels.DTO.InvoiceOrderDetails> GetInvoiceOrderDetails(string associatedOrderId);
        Task<HealthCheckResponse> HealthCheck();
        Task ChangeMsisdn(int clientId, ChangeMsisdnRequest request);
    }
}
