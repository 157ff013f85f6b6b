/*
 * Declares Payment lookups by checkout id, merchant reference, client id, associated order id and
 * payment status. It also has a monthly recurring lookup and a projection to RecurringPaymentData
 * by payment id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IPaymentRepository : IBaseRepository<Payment>
    {
        Task<Payment> GetByCheckoutId(string checkoutId);
        Task<Payment> GetByMerchantReference(string merchantReference);
        Task<IEnumerable<Payment>> GetManyByClientId(int clientId);
        Task<IEnumerable<Payment>> GetManyByOrderId(string associatedOrderId);
        /// <summary>
        /// Takes a List of PaymentStatus values and a PaymentSystemType, so one call can match
        /// several statuses.
        /// </summary>
        Task<IEnumerable<Payment>> GetManyByPaymentStatus(List<PaymentStatus> statuses, PaymentSystemType paymentSystemType);
        /// <summary>
        /// webParameters defaults to null, so the two-argument call passes no WebParameters.
        /// </summary>
        Task<IEnumerable<Payment>> GetManyByPaymentStatus(string associatedOrderId, PaymentStatus status, WebParameters webParameters = null);
        /// <summary>
        /// month and year are plain ints, and the signature sets no range on them.
        /// </summary>
        Task<Payment> GetPaymentForMonthlyRecurring(int month, int year, string msisdn);
        Task<RecurringPaymentData> GetRecurringPaymentData(int paymentId);

        Task<Payment> GetByOrderId(string associatedOrderId);
        /// <summary>
        /// Takes many associated order ids at once and returns a list.
        /// </summary>
        Task<IEnumerable<Payment>> GetOngoingOrCompleted(IEnumerable<string> associatedOrderIds);
    }
}
