/*
 * Picks the order creator for a request model type by comparing the generic type argument against
 * a fixed set of model types and resolving the matching creator from the service provider. Any
 * other type ends in an exception.
 */
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;

using TorroRex.Common.Exceptions;

namespace TorroRex.Services.Services
{
    public class OrderCreator : BaseService, IOrderFactory
    {
        public OrderCreator(IServiceProvider serviceProvider) : base(serviceProvider)
        {

        }
        /// <summary>
        /// Matching is by exact type, so a class derived from one of the listed models is rejected.
        /// Only T is checked; R is not. The cast to IOrderCreator&lt;T, R&gt; throws
        /// InvalidCastException at run time if the resolved creator does not implement it with that
        /// R.
        /// </summary>
        public IOrderCreator<T,R> GetOrderCreator<T,R>() where T : class where R : class
        { 

            var _type = typeof(T);
            if (_type == typeof(CreateDeliveryOrderModel))
                return ((IOrderCreator<T, R>)_services.GetSimOrderCreator());
            else if (_type == typeof(CreateSimReplacmentModel))
                return ((IOrderCreator<T, R>)_services.GetSimReplacementCreator());
            else if (_type == typeof(CreateExtraSimOrderModel))
                return ((IOrderCreator<T, R>)_services.GetExtraSimOrderCreator());
            else if (_type == typeof(CreateBlueJuniorOrderModel))
                return ((IOrderCreator<T, R>)_services.GetBlueJuniorSimOrderCreator());
            else if (_type == typeof(CreateERechargeOrderModel))
                return ((IOrderCreator<T, R>)_services.GetERechargeCreateOrderCreator());
            else if(_type == typeof(RechargeOrderModel))
                return ((IOrderCreator<T, R>)_services.GetERechargeCreateOrderAnyAmountCreator());
            else if (_type == typeof(CreateShopOrderModel))
                return ((IOrderCreator<T, R>)_services.GetShopOrderCreator());
            else if(_type == typeof(CreatePortInOrderModel))
                return ((IOrderCreator<T, R>)_services.GetPortInOrderCreator());
            else if (_type == typeof(CreateInvoiceOrderModel))
                return ((IOrderCreator<T, R>)_services.GetInvoiceOrderCreator());
            else 
                throw new KSAException(KSAExceptionCode.Order.OrderIsNotCorrect);

        }

    }

}
