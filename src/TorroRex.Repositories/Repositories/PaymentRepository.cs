/*
 * Reads payment rows by checkout id, merchant reference, client, associated order, status and
 * recurring link. Where one key can match several payments, single-row lookups take the highest Id
 * and lists come in Id order. Status lists are cast to int before Dapper expands them into IN
 * lists. One lookup joins RecurringPayment to return the registration alongside the payment's
 * amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class PaymentRepository : BaseRepository<Payment>, IPaymentRepository
    {
        public PaymentRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<Payment> GetByCheckoutId(string checkoutId)
        {
            return _dataStore.QueryFirstOrDefault<Payment>("SELECT * FROM `Payment` WHERE `CheckoutId` = @checkoutId ORDER BY `Id` DESC LIMIT 1", new { checkoutId });
        }

        public Task<Payment> GetByMerchantReference(string merchantReference)
        {
            return _dataStore.QueryFirstOrDefault<Payment>("SELECT * FROM `Payment` WHERE `MerchantReference` = @merchantReference ORDER BY `Id` DESC LIMIT 1", new { merchantReference });
        }

        public Task<IEnumerable<Payment>> GetManyByClientId(int clientId)
        {
            // Lists newest first, unlike the other lists here.
            return _dataStore.Query<Payment>("SELECT * FROM `Payment` WHERE `ClientId` = @clientId ORDER BY `Id` DESC", new { clientId });
        }

        public Task<IEnumerable<Payment>> GetManyByOrderId(string associatedOrderId)
        {
            return _dataStore.Query<Payment>("SELECT * FROM `Payment` WHERE `AssociatedOrderId` = @associatedOrderId ORDER BY `Id`", new { associatedOrderId });
        }

        public Task<IEnumerable<Payment>> GetManyByPaymentStatus(List<PaymentStatus> statuses, PaymentSystemType paymentSystemType)
        {
            // Statuses are cast to int and de-duplicated before expansion. A null list throws from
            // Select before any query runs.
            return _dataStore.Query<Payment>("SELECT * FROM `Payment` WHERE `Status` IN @statuses AND `PaymentSystemType` = @paymentSystemType ORDER BY `Id`",
                new { statuses = statuses.Select(s => (int)s).Distinct().ToArray(), paymentSystemType });
        }

        public Task<IEnumerable<Payment>> GetManyByPaymentStatus(string associatedOrderId, PaymentStatus status, WebParameters webParameters = null)
        {
            // A null parameter object or a PerPage of zero or less means no page limit, expressed
            // as int.MaxValue.
            var perPage = webParameters?.PerPage > 0 ? webParameters.PerPage : int.MaxValue;
            // A page below 1 counts as 1. The product is taken as a long so a huge page size
            // cannot overflow; for example, page 3 at 50 per page skips 100 rows.
            var offset = (Math.Max(webParameters?.Page ?? 1, 1) - 1) * (long)perPage;
            return _dataStore.Query<Payment>("SELECT * FROM `Payment` WHERE `AssociatedOrderId` = @associatedOrderId AND `Status` = @status ORDER BY `Id` LIMIT @perPage OFFSET @offset",
                new { associatedOrderId, status, perPage, offset });
        }

        // The auto-payment of a number for the month of the given date.
        public Task<Payment> GetPaymentForMonthlyRecurring(int month, int year, string msisdn)
        {
            // MONTH and YEAR are applied to CreatedDate, so the month is the one the payment was
            // created in. Only rows with a recurring link count, and the newest wins.
            return _dataStore.QueryFirstOrDefault<Payment>("SELECT * FROM `Payment` WHERE `Msisdn` = @msisdn AND `RecurringPaymentId` IS NOT NULL AND MONTH(`CreatedDate`) = @month AND YEAR(`CreatedDate`) = @year ORDER BY `Id` DESC LIMIT 1",
                new { msisdn, month, year });
        }

        public Task<RecurringPaymentData> GetRecurringPaymentData(int paymentId)
        {
            // The inner join drops a payment with no matching RecurringPayment row. The payment's
            // own PaymentId column comes back as HyperPayPaymentId.
            return _dataStore.QueryFirstOrDefault<RecurringPaymentData>(@"SELECT p.`Id` AS `PaymentId`, p.`PaymentId` AS `HyperPayPaymentId`, p.`Amount`, r.`Id` AS `RecurringPaymentId`, r.`RegistrationId`
                FROM `Payment` p JOIN `RecurringPayment` r ON r.`Id` = p.`RecurringPaymentId` WHERE p.`Id` = @paymentId", new { paymentId });
        }

        public Task<Payment> GetByOrderId(string associatedOrderId)
        {
            // Of several payments for one order, the newest by Id is returned.
            return _dataStore.QueryFirstOrDefault<Payment>("SELECT * FROM `Payment` WHERE `AssociatedOrderId` = @associatedOrderId ORDER BY `Id` DESC LIMIT 1", new { associatedOrderId });
        }

        // Each status stands for all its other names (WAITING, Succeeded, ...).
        private static readonly PaymentStatus[] OngoingOrCompleted = { PaymentStatus.Pending, PaymentStatus.Processing, PaymentStatus.Paid };

        // The payments of the orders that are still going on or went through.
        public Task<IEnumerable<Payment>> GetOngoingOrCompleted(IEnumerable<string> associatedOrderIds)
        {
            // The id sequence is materialized once with ToList before Dapper expands it, and the
            // statuses go in as ints.
            return _dataStore.Query<Payment>("SELECT * FROM `Payment` WHERE `AssociatedOrderId` IN @associatedOrderIds AND `Status` IN @statuses ORDER BY `Id`",
                new { associatedOrderIds = associatedOrderIds.ToList(), statuses = OngoingOrCompleted.Select(s => (int)s).ToArray() });
        }
    }
}
