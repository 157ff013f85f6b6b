using TorroRex.Entities.API.Models.PaymentModels;

namespace TorroRex.Services.Services.Contracts
{
    public interface IOrderFactory
    {
        IOrderCreator<T, R> GetOrderCreator<T, R>() where T : class where R : class;
    }
}
