/*
 * Provides the shared base for order creators that turn a request of type T into a result of type
 * R. Both constructors resolve the same delivery, repository, client and random-id dependencies
 * from the service provider and keep them in protected fields for subclasses. The second
 * constructor also passes an IMemoryCache to BaseService for subclasses that cache lookups.
 * Subclasses must implement CreateOrder. CompleteOrder has a default that only marks the order
 * complete and commits the unit of work; subclasses may override it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using Hangfire;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.MailChimpModel;
using TorroRex.Entities.API.Models.OrderSummaryModels;
using TorroRex.Entities.API.Models.OTOModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.InventoryServices;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Strategies.Email;
using RestSharp;


namespace TorroRex.Services.Services.Contracts
{
    /// <summary>
    /// Create orders for PhysicalSim, eSim extra numbers,
    /// Iphone with numbers flow (flow without multiple iphones),
    /// Iphone with numbers flow with multiple iphone
    /// </summary>
    public abstract class BaseOrderCreator<T, R> : BaseService, IOrderCreator<T, R> where T:class where R:class
    {
        /// <summary>
        /// Each dependency is resolved once at construction and shared with every subclass, so
        /// subclasses use these instead of resolving their own.
        /// </summary>
        protected readonly IRandomGeneratorService _rng;
        protected readonly IClientRepository _clientRepository;
        protected readonly IClientMsisdnRepository _clientMssisdnRepository;
        protected readonly IOtoOrderRepository _orderRepository;
        protected readonly IDeliveryOrderDetailsRepository _deliveryDetailsRepository;
        protected readonly IDeliveryOTOService _deliveryService;
        protected readonly IClientService _clientService;

        /// <summary>
        /// Constructor for creators that do not cache; it resolves the same fields as the
        /// cache-aware overload.
        /// </summary>
        protected BaseOrderCreator(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _deliveryService = serviceProvider.GetDeliveryOTOService();
            _rng = serviceProvider.GetRequiredService<IRandomGeneratorService>();
            _orderRepository = serviceProvider.GetOtoOrderRepository();
            _clientRepository = serviceProvider.GetClientRepository();
            _clientMssisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _deliveryDetailsRepository = serviceProvider.GetDeliveryOrderDetailsRepository();
            _clientService = serviceProvider.GetClientService();
        }
        
        /// <summary>
        /// Overload that hands the memory cache to BaseService so subclasses can use _memoryCache.
        /// </summary>
        protected BaseOrderCreator(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _deliveryService = serviceProvider.GetDeliveryOTOService();
            _rng = serviceProvider.GetRequiredService<IRandomGeneratorService>();
            _orderRepository = serviceProvider.GetOtoOrderRepository();
            _clientRepository = serviceProvider.GetClientRepository();
            _clientMssisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _deliveryDetailsRepository = serviceProvider.GetDeliveryOrderDetailsRepository();
            _clientService = serviceProvider.GetClientService();
        }

        /// <summary>
        /// clientId is nullable, so each implementation must resolve or validate the client itself
        /// before using it.
        /// </summary>
        public abstract Task<R> CreateOrder(T order, int? clientId, ServiceLanguage language);

        /// <summary>
        /// The default completion ignores the request, payment record, payment details and language
        /// and uses only order.Base and the unit of work.
        /// </summary>
        public virtual async Task CompleteOrder(ConfirmPaymentRequest request, int clientId, Payment paymentRecord,
            UnitOfWork uow, FullOrderDTO order, PaymentDetailsDTO paymentDetails,
            ServiceLanguage language)
        {
            await uow.OrderRepository.CompleteOrder(order.Base);
            // Commit runs after CompleteOrder so the completion is written within the same unit of
            // work.
            uow.Commit();
        }
    }
}
