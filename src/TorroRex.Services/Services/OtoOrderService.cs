/*
 * Provides read and update access to OTO orders by delegating to repositories resolved from the
 * service provider. When a lookup finds no order, the service throws a KSAException with the
 * OrderNotFound code instead of returning null. Orders are found either by integer database id or
 * by a string order id. Full-order reads pair the order entity with its delivery details, fetched
 * by the order's Id. Updates load the entity, change one field and pass it back to the
 * repository's Update.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.OrderModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class OtoOrderService : BaseService, IOtoOrderService
    {
        private readonly IOtoOrderRepository _orderRepository;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly IDeliveryOrderDetailsRepository _orderDetailsRepository;
        private readonly IClientRepository _clientRepository;

        /// <summary>
        /// Repositories are resolved once, through extension methods on the same provider that is
        /// handed to the base class.
        /// </summary>
        public OtoOrderService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _orderRepository = serviceProvider.GetOtoOrderRepository();
            _orderDetailsRepository = serviceProvider.GetDeliveryOrderDetailsRepository();
            _clientRepository = serviceProvider.GetClientRepository();
        }

        /// <summary>
        /// The repository filters by user, payment status and item name, and a null user id is
        /// passed through unchanged.
        /// </summary>
        public async Task<OtoOrder> GetOtoOrder(int? currentUserId, DeliveryPaymentStatus paymentStatus, string boughtItemName)
        {
            var order = await _orderRepository.GetOtoOrder(currentUserId, paymentStatus, boughtItemName);
            if (order is null)
            {
                throw new KSAException(KSAExceptionCode.Order.OrderNotFound);
            }
            return order;
        }

        /// <summary>
        /// Maps the found entity to a DTO, so callers never receive the raw entity from this
        /// method.
        /// </summary>
        public async Task<OtoOrderDTO> Get(int id)
        {
            var order = await _orderRepository.Find(id);
            if (order is null)
            {
                throw new KSAException(KSAExceptionCode.Order.OrderNotFound);
            }
            return new OtoOrderDTO(order);
        }


        public async Task<BaseListResponse<OtoOrderDTO>> GetAll(OtoOrderParameters parameters)
        {
            var orders = await _orderRepository.GetAll(parameters);
            // Each repository entity is projected into an OtoOrderDTO before being wrapped in the
            // list response.
            return new BaseListResponse<OtoOrderDTO>(orders.Select(o => new OtoOrderDTO(o)));
        }

        public async Task<TotalsBase> GetTotals(OtoOrderParameters parameters)
        {
            // Passes "Id" as the column argument to the generic totals query, with TotalsBase as
            // the result type.
            return await _orderRepository.GetTotals<OtoOrderParameters, TotalsBase>(parameters, "Id");
        }

        public async Task<TotalsBase<OtoOrder>> GetTotalsWithData(OtoOrderParameters parameters)
        {
            return await _orderRepository.GetTotalsWithData<OtoOrderParameters, TotalsBase<OtoOrder>>(parameters, "Id");
        }

        public async Task<TotalsBase<SimOrderReportView>> GetTotalsWithActiveData(SimOrderReportViewParameters parameters)
        {
            // Unlike the other totals methods, this one queries the SIM report view and passes
            // "ActivationDateTime" as the column argument.
            return await _orderRepository.GetTotalsViewReport<SimOrderReportViewParameters, SimOrderReportView>(parameters, "ActivationDateTime");
        }

        public async Task<FullOrderDTO> GetFullOrder(int id)
        {
            var order = await _orderRepository.Find(id);
            if (order is null)
            {
                throw new KSAException(KSAExceptionCode.Order.OrderNotFound);
            }
            // Details are looked up by the order's database Id, so both GetFullOrder overloads
            // build the same result once the order is found.
            var orderDetails = await _orderDetailsRepository.GetByOrderId(order.Id);
            return new FullOrderDTO
            {
                Base = order,
                Details = orderDetails
            };
        }

        /// <summary>
        /// Same as the integer overload, except that the order is located through GetByOtoOrderId.
        /// </summary>
        public async Task<FullOrderDTO> GetFullOrder(string otoOrderId)
        {
            var order = await _orderRepository.GetByOtoOrderId(otoOrderId);
            if (order is null)
            {
                throw new KSAException(KSAExceptionCode.Order.OrderNotFound);
            }
            var orderDetails = await _orderDetailsRepository.GetByOrderId(order.Id);
            return new FullOrderDTO
            {
                Base = order,
                Details = orderDetails
            };
        }

        /// <summary>
        /// Update is called whenever the order exists, even when the stored status already equals
        /// the new one.
        /// </summary>
        public async Task UpdateOrderPaymentStatus(string otoOrderId, DeliveryPaymentStatus paymentStatus)
        {
            var order = await _orderRepository.GetByOtoOrderId(otoOrderId);
            if (order is null)
            {
                throw new KSAException(KSAExceptionCode.Order.OrderNotFound);
            }
            order.PaymentStatus = paymentStatus;
            await _orderRepository.Update(order);
        }

        /// <summary>
        /// Sets IndividualCheckComplete to the given flag; passing false clears a previous check.
        /// </summary>
        public async Task SetIndividualCheck(int orderId, bool isChecked)
        {
            var order = await _orderRepository.Find(orderId);
            if (order is null)
            {
                throw new KSAException(KSAExceptionCode.Order.OrderNotFound);
            }
            order.IndividualCheckComplete = isChecked;
            await _orderRepository.Update(order);
        }

        /// <summary>
        /// Returns null when no matching order exists for this client. Otherwise it returns a view
        /// of the existing order.
        /// </summary>
        public async Task<SimOrderView> CheckOrderDuplication(int clientId, CreateDeliveryOrderModel order)
        {
            SimOrderView result = null;
            var existedOrder = await _orderRepository.FilterDuplicatedOrder(clientId, order);
            if (existedOrder is not null)
            {
                var client = await _clientRepository.Get(clientId);
                // Combines the customer data from the incoming request with the stored client
                // record. Note that the client is only loaded when a duplicate has been found.
                var requestCustomer = new RequestCustomer(order.Customer, client);
                result = new SimOrderView(existedOrder, requestCustomer);
            }
            return result;
        }
    }
}
