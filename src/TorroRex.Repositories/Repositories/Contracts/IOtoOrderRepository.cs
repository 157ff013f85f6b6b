/*
 * Declares the OtoOrder queries and updates on top of the base repository. Lookups key on local
 * order id, oto order id string, msisdn, client id and OrderType. Several return PurchasedSim or
 * SimOrderReportView projections instead of OtoOrder. The writes are UpdateOrderPaymentStatus,
 * keyed by oto order id, and CompleteOrder, which takes the whole order.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.OrderModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.WebParams.Base;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IOtoOrderRepository : IBaseRepository<OtoOrder>
    {
        Task<OtoOrder> GetOrder(int id);
        Task<OtoOrder> GetSimOrderByPhoneNumber(string msisdn);
        Task<OtoOrder> GetByOtoOrderId(string otoOrderId);
        Task<OtoOrder> GetLastPaidSimOrder(string msisdn, int clientId);
        /// <summary>
        /// The onlyPaid flag is passed through to the query along with the client id.
        /// </summary>
        Task<IEnumerable<PurchasedSim>> GetClientPurchasedSims(int clientId, bool onlyPaid);
        /// <summary>
        /// type is optional and defaults to null, so the two-argument call passes null for it.
        /// </summary>
        Task<OtoOrder> GetClientsLatestSIMOrder(int clientId, string msisdn, OrderType? type = null);
        Task<OtoOrder> GetClientLastSimReplacementOrderID(int clientId);
        Task<IEnumerable<OtoOrder>> GetSimReplacementOrders(int clientId);
        Task<PurchasedSim> GetClientsLatestInactiveExtraSimOrder(int clientId);
        Task<OtoOrder> GetClientsLatestOrder(int clientId);
        Task<IEnumerable<OtoOrder>> GetExtraSimOrders(int clientId);
        Task<IEnumerable<OtoOrder>> GetClientSimOrders(int clientId);

        Task UpdateOrderPaymentStatus(string otoOrderId, DeliveryPaymentStatus paymentStatus);

        Task<OtoOrder> GetOrder(int clientId, string msisdn);

        /// <summary>
        /// clientId is nullable here, unlike in the other client lookups in this interface.
        /// </summary>
        Task<OtoOrder> GetOtoOrder(int? clientId, DeliveryPaymentStatus paymentStatus, string boughtItemName);

        Task<OtoOrder> FilterDuplicatedOrder(int clientId, CreateDeliveryOrderModel order);

        /// <summary>
        /// TTotals must derive from TotalsBase&lt;OtoOrder&gt; and have a parameterless
        /// constructor, so the implementation can create one with new TTotals() and fill it.
        /// </summary>
        Task<TTotals> GetTotalsWithData<TParameters, TTotals>(TParameters parameters, string countColumn) where TParameters : WebParameters where TTotals : TotalsBase<OtoOrder>, new();

        /// <summary>
        /// TView is constrained to SimOrderReportView, but the return type is fixed at
        /// TotalsBase&lt;SimOrderReportView&gt;, so a derived TView does not change the element
        /// type returned.
        /// </summary>
        Task<TotalsBase<SimOrderReportView>> GetTotalsViewReport<TParameters, TView>(TParameters parameters, string dateColumn) where TParameters : WebParameters where TView : SimOrderReportView;

        Task<IEnumerable<SimOrderReportView>> GetSimOrderReportView();

        /// <summary>
        /// orderId is nullable, while clientId and type must always be supplied.
        /// </summary>
        Task<OtoOrder> FindByIdOrGetLatestOrder(int? orderId, int clientId, OrderType type);

        Task<IEnumerable<PurchasedSim>> GetOrderWithExtraSims(int orderId);

        Task<OtoOrder> GetOrderWithBlueJunior(int orderId);

        Task CompleteOrder(OtoOrder order);

        /// <summary>
        /// GetExistingSIMOrder and GetExistingSIMJuniorOrder share this shape but take different
        /// order models.
        /// </summary>
        Task<OtoOrder> GetExistingSIMOrder(int clientId, CreateDeliveryOrderModel order);

        Task<OtoOrder> GetExistingSIMJuniorOrder(int clientId, CreateBlueJuniorOrderModel order);

    }
}
