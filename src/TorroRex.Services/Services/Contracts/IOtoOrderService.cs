/*
 * Order reads for admin reporting and payment flows: paged listing, totals with or without the
 * matching rows, and full orders looked up by numeric id or by order id string. It also covers
 * payment-status and individual-check updates and a duplication check before a delivery order is
 * created.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.OrderModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IOtoOrderService
    {
        Task<BaseListResponse<OtoOrderDTO>> GetAll(OtoOrderParameters parameters);
        Task<OtoOrderDTO> Get(int id);
        Task<TotalsBase> GetTotals(OtoOrderParameters parameters);
        Task<TotalsBase<OtoOrder>> GetTotalsWithData(OtoOrderParameters parameters);
        Task<TotalsBase<SimOrderReportView>> GetTotalsWithActiveData(SimOrderReportViewParameters parameters);
        Task<FullOrderDTO> GetFullOrder(int id);
        /// <summary>
        /// This overload looks up by the string order id instead of the numeric key.
        /// </summary>
        Task<FullOrderDTO> GetFullOrder(string otoOrderId);
        Task UpdateOrderPaymentStatus(string otoOrderId, DeliveryPaymentStatus paymentStatus);
        Task SetIndividualCheck(int orderId, bool isChecked);
        /// <summary>
        /// Takes a nullable user id together with a payment status and a bought item name.
        /// </summary>
        Task<OtoOrder> GetOtoOrder(int? currentUserId, DeliveryPaymentStatus paymentStatus, string boughtItemName);
        Task<SimOrderView> CheckOrderDuplication(int clientId, CreateDeliveryOrderModel order);
    }
}
