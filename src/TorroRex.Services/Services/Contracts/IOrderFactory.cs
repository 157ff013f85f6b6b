/*
 * Supplies order creators by type pair and parses order-type names.
 */
using TorroRex.Entities.Enums;
using System;
using TorroRex.Entities.API.Models.PaymentModels;

namespace TorroRex.Services.Services.Contracts
{
    public interface IOrderFactory
    {
        IOrderCreator<T, R> GetOrderCreator<T, R>() where T : class where R : class;

        // The order type a recurring order model names.
        OrderType GetOrderType(string orderType)
        {
            // Parsing ignores case, so "onboarding" yields OrderType.Onboarding; an unknown name
            // throws ArgumentException.
            return Enum.Parse<OrderType>(orderType, true);
        }
    }
}
