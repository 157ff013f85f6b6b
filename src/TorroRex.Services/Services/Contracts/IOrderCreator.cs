/*
 * A generic contract that builds an order from a request type T into a result type R and completes
 * it after payment. The recurring-order model has a default body, so only creators that support
 * recurring orders need to implement it.
 */
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IOrderCreator<T,R> where T : class where R : class
    {
        Task<R> CreateOrder(T order, int? clientId, ServiceLanguage language);
        /// <summary>
        /// The caller passes its UnitOfWork along with the payment record, the full order and the
        /// payment details.
        /// </summary>
        Task CompleteOrder(ConfirmPaymentRequest request, int clientId, Payment paymentRecord, UnitOfWork uow,
            Entities.API.Models.OTOModels.DTO.FullOrderDTO order, PaymentDetailsDTO paymentDetails, ServiceLanguage language);

        // Only a creator of recurring (auto-payment) orders builds their model.
        Task<FullOrderDTO> FetchRecurringOrderModel(Payment paymentRecord, Client creator, ClientAddress creatorAddress, bool isRetry, Payment previousPayment)
        {
            // Any implementation that does not override this throws InvalidOrderType, so callers
            // should ask only recurring-capable creators for this model.
            throw new KSAException(KSAExceptionCode.Order.InvalidOrderType);
        }
    }
}
