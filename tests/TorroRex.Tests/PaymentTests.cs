/*
 * Integration tests that drive the payment, recharge, transfer and refund services resolved from a
 * BackEndFixture scope against in-memory gateways (HyperPayStandIn, PayfortStandIn, OTOStandIn,
 * HuaweiStandIn, SmscStandIn). Helpers build a client, then a shop order, then a HyperPay checkout
 * in that order, because each step needs the ids the previous one produced. Tests steer the
 * gateways between service calls (Pay, Decline, Start) and then assert on stored rows, gateway
 * records and scheduled Hangfire jobs. The gateway dictionaries are static, so each test makes its
 * own random numbers, SKUs and ids and looks up only its own entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Hangfire;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.API.Models.PaymentModels.Responses;
using TorroRex.Entities.API.Models.RechargeDenominationModels.Requests;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services;
using TorroRex.Services.Services.Contracts;
using TorroRex.StandIns;
using Xunit;

namespace TorroRex.Tests
{
    /// <summary>
    /// xUnit puts every class in the "BackEnd" collection into one shared fixture instance and runs
    /// those classes one after another rather than in parallel.
    /// </summary>
    [Collection("BackEnd")]
    public class PaymentTests
    {
        /// <summary>
        /// Shared backend holding the configuration and the service scopes; xUnit supplies it
        /// through the constructor.
        /// </summary>
        private readonly BackEndFixture _fixture;

        public PaymentTests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Builds a "5" followed by an eight-digit number, nine characters in all; GetInt32's upper
        /// bound is exclusive, so the digits run from 10000000 to 99999998. Being random, it keeps
        /// phone numbers from clashing across tests and runs.
        /// </summary>
        private static string NewNumber()
        {
            return "5" + RandomNumberGenerator.GetInt32(10000000, 99999999);
        }

        /// <summary>
        /// Saves a client with a fresh phone number and a unique email, then a ClientMsisdn row
        /// linking that number to the client id. The second insert needs the id assigned by the
        /// first.
        /// </summary>
        private static async Task<Client> AddClient(IServiceProvider services)
        {
            var client = await services.GetClientRepository().Add(new Client
            {
                Guid = Guid.NewGuid(), PhoneNumber = NewNumber(), FirstName = "Sara", LastName = "Ali", Email = $"pay-{Guid.NewGuid():N}@example.com"
            });
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = client.PhoneNumber });
            return client;
        }

        // A shop order of one product that OTO delivers once it is paid.
        private static async Task<ShopOrderView> AddShopOrder(IServiceProvider services, Client client)
        {
            // The shipping address must exist first, because the order refers to it by its id.
            var address = await services.GetClientAddressRepository().Add(new ClientAddress { ClientId = client.Id, Name = "Home", City = "Riyadh", Province = "Olaya", AddressLine4 = "King Fahd Road", PostCode = "12211" });
            // An eight-character SKU taken from a new Guid keeps the product apart from those of
            // other tests.
            var sku = "sku-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Registers the SKU with OTOStandIn before the order is created, so the delivery side
            // knows the product once the order is paid.
            OTOStandIn.Products[sku] = new OTOStandIn.Product(sku, sku, 25);
            var product = await services.GetProductRepository().Add(new Product { Name = sku, TitleEN = "Phone cover", Price = 25m, SKU = sku });
            return await services.GetOrderFactory().GetOrderCreator<CreateShopOrderModel, ShopOrderView>().CreateOrder(
                new CreateShopOrderModel { ShippingAddressId = address.Id, Purchases = new List<CartItem> { new CartItem { ProductId = product.Id, Quantity = 1 } } }, client.Id, ServiceLanguage.English);
        }

        /// <summary>
        /// Runs the full sequence: client, shop order, then a web HyperPay checkout of 28.75 linked
        /// to the order through its OtoOrderId. All three results are returned so tests can reach
        /// the checkout id, the order and the client.
        /// </summary>
        private static async Task<(Client, ShopOrderView, CheckOutResponse)> CheckOut(IServiceProvider services)
        {
            var client = await AddClient(services);
            var order = await AddShopOrder(services, client);
            var checkout = await services.GetHyperPayService().CreatePayment(
                new CreateHyperPayRequest { AssociatedOrderId = order.OtoOrderId, Amount = 28.75m, EntityType = HyperPayEntityType.Web }, client.Id, ServiceLanguage.English, DeviceType.Android);
            return (client, order, checkout);
        }

        [Fact]
        public async Task AHyperPayPaymentIsPaidOnlyOnceTheGatewaySaysSoCompletesItsOrderAndIsRefunded()
        {
            // Disposing the scope at the end of the test releases the scoped services and
            // repositories resolved from it.
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var hyperPay = services.GetHyperPayService();
            var (client, order, checkout) = await CheckOut(services);
            var sent = HyperPayStandIn.Checkouts[checkout.CheckoutId];
            // Checks what reached the gateway: the amount as the text "28.75", the merchant
            // transaction id equal to the checkout's MerchantReference, and the client's email
            // returned on the checkout.
            Assert.Equal(("28.75", checkout.MerchantReference, client.Email), (sent.Amount, sent.MerchantTransactionId, checkout.Email));

            var status = new ConfirmHyperPayRequest { CheckoutId = checkout.CheckoutId };
            // Before the gateway reports payment, the status stays Pending and no OTO order
            // exists, so delivery waits on payment.
            Assert.Equal(PaymentStatus.Pending, (await hyperPay.GetStatus(status, client.Id, ServiceLanguage.English)).Status);
            Assert.False(OTOStandIn.Orders.ContainsKey(order.OtoOrderId));

            HyperPayStandIn.Pay(checkout.CheckoutId);
            // The "is var paid" pattern always matches; it only lets the result be split into a
            // tuple inside one expression. Once paid, the status check also creates the OTO order.
            Assert.Equal((PaymentStatus.Paid, order.OtoOrderId), (await hyperPay.GetStatus(status, client.Id, ServiceLanguage.English)) is var paid ? (paid.Status, paid.AssociatedOrderId) : default);
            Assert.True(OTOStandIn.Orders.ContainsKey(order.OtoOrderId));
            var payment = await services.GetPaymentRepository().Find(checkout.PaymentId);
            Assert.Equal(PaymentStatus.Paid, (await hyperPay.GetPaymentDetails(payment, client.Id, ServiceLanguage.English)).Status);
            // Assert.Single fails unless the client has exactly one payment, which must be this
            // checkout.
            Assert.Equal(checkout.PaymentId, Assert.Single((await hyperPay.GetAllByClient(client.Id)).Items).Id);

            await hyperPay.Refund(payment);
            Assert.Equal(PaymentStatus.Refunded, (await services.GetPaymentRepository().Find(payment.Id)).Status);
            // The refund shows up at the gateway as an "RF" transaction that refers to the
            // original gateway payment id and carries the full 28.75.
            Assert.Contains(HyperPayStandIn.Payments.Values, t => t.PaymentType == "RF" && t.ReferencedId == payment.PaymentId && t.Amount == "28.75");
        }

        [Fact]
        public async Task AnAutoPaymentIsRegisteredOnACardChargesTheOpenBillAndIsPausedAndDeleted()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var hyperPay = services.GetHyperPayService();
            var recurring = services.GetRecurringPaymentRepository();
            var payments = services.GetPaymentRepository();
            // With a factor of 10000, the invoice's open amount of 1150000 becomes the 115.00
            // charge asserted below: 1150000 / 10000 = 115.
            await PlansTests.EnsureSetting(services, SettingsType.Huawei_Sar_To_Huawei_Point_Conversion_Factor, "10000");
            var client = await AddClient(services);
            // A random offering id in the 700000 range keeps this plan and its invoice number
            // apart from other runs.
            var offeringId = RandomNumberGenerator.GetInt32(700000, 799999).ToString();
            await services.GetPrimaryPlanRepository().Add(new PrimaryPlan { OfferingId = offeringId, NameEN = "Postpaid " + offeringId, DisplayNameEN = "Postpaid", PaymentType = PaymentType.PostPaid, IsActive = true, Price = 100m });
            // Evicts the cached list of primary plans, so the plan just added cannot be hidden
            // behind a list cached earlier.
            services.GetRequiredService<IMemoryCache>().Remove("Client:client-primary-plans-all");
            var customer = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = "Sara", LastName = "Ali", IdType = "1", IdNum = Guid.NewGuid().ToString("N") });
            var subscriber = HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = client.PhoneNumber, CustId = customer.CustId, PrimaryOfferingId = offeringId });
            // The subscriber's offering and invoice lists belong to the shared store, so they are
            // changed while holding the store as the lock.
            lock (HuaweiStandIn.Store)
            {
                subscriber.Offerings.Add(new HuaweiOffering { OfferingId = offeringId, Primary = true, PurchaseSeq = HuaweiStandIn.Store.NextId(), EffectiveDate = "20260101000000", ExpireDate = "20370101000000" });
                subscriber.Invoices.Add(new HuaweiInvoice { InvoiceNo = "INV" + offeringId, BillCycleId = "20261101", InvoiceAmount = 1150000, OpenAmount = 1150000, InvoiceDate = "20261101000000", DueDate = "20261201000000" });
            }

            var init = await hyperPay.InitializeRecurringPayment(new RecurringPaymentRequest { Name = "Home line", Msisdn = client.PhoneNumber, Email = client.Email, MonthlyDate = true }, client.Id);
            // Registering a card takes a 1.00 checkout with CreateRegistration set, so the gateway
            // returns a reusable registration id.
            Assert.Equal(("1.00", true), (HyperPayStandIn.Checkouts[init.CheckoutId].Amount, HyperPayStandIn.Checkouts[init.CheckoutId].CreateRegistration));
            // With MonthlyDate set to true on the request, the stored recurring payment is Pending
            // and its monthly day is 28.
            Assert.Equal((RecurringPaymentStatus.Pending, 28), (await recurring.Find(init.RecurringPaymentId)) is var added ? (added.Status, added.MonthlyDate.Value.Day) : default);

            var registration = HyperPayStandIn.Pay(init.CheckoutId).RegistrationId;
            // Completion reads the paid checkout and stores the gateway's registration id on the
            // recurring payment, marking it Completed. The 1.00 verification payment is then
            // refunded, as the next assertion checks.
            await hyperPay.CompleteInitializeRecurringPayment(new CompleteInitialPaymentRequest { CheckoutId = init.CheckoutId, RecurringPaymentId = init.RecurringPaymentId }, client.Id);
            var registered = await recurring.Find(init.RecurringPaymentId);
            Assert.Equal((RecurringPaymentStatus.Completed, registration), (registered.Status, registered.RegistrationId));
            Assert.Equal(PaymentStatus.Refunded, (await payments.Find(init.PaymentId)).Status);

            // Due, the month's first attempt: the open bill is charged on the registered card.
            registered.MonthlyDate = DateTime.UtcNow.AddDays(-1);
            // The past date must be saved, because MakeRecurringPayment reads its candidates from
            // storage, not from this object.
            await recurring.Update(registered);
            await hyperPay.MakeRecurringPayment();
            // Single finds the charge by its registration id and fails if the due run charged the
            // card more than once.
            var charged = HyperPayStandIn.Payments.Values.Single(t => t.RegistrationId == registration);
            // A "DB" debit of 115.00 goes through the entity id set under
            // HyperPayConfig:RecurringEntityId in configuration.
            Assert.Equal(("115.00", "DB", _fixture.Configuration["HyperPayConfig:RecurringEntityId"]), (charged.Amount, charged.PaymentType, charged.EntityId));
            var charge = (await payments.GetManyByClientId(client.Id)).First();
            // The stored charge has no parent payment, uses the gateway transaction id as its
            // PaymentId, and stays Pending until a status check. After the charge the recurring
            // payment becomes Active.
            Assert.Equal(((int?)null, charged.Id, PaymentStatus.Pending), (charge.ParentPaymentId, charge.PaymentId, charge.Status));
            Assert.Equal(RecurringPaymentStatus.Active, (await recurring.Find(registered.Id)).Status);
            // Paid at the gateway: the scheduled status check finds the charge by its merchant reference.
            HyperPayStandIn.Pay(charged.Id);
            // The cast reaches RetryCheckStatus on the concrete HyperPayService; the background
            // job scheduled for each payment runs this same method.
            await ((HyperPayService)hyperPay).RetryCheckStatus(charge.Id);
            Assert.Equal(PaymentStatus.Paid, (await payments.Find(charge.Id)).Status);

            // Disabling sets the status to Cancelled, and enabling it again returns Active.
            Assert.Equal(RecurringPaymentStatus.Cancelled, (await hyperPay.UpdateRecurringPaymentStaus(new UpdateRecurringPaymentStatus { Id = registered.Id, IsEnabled = false }, client.Id, ServiceLanguage.English)).Status);
            Assert.Equal(RecurringPaymentStatus.Active, (await hyperPay.UpdateRecurringPaymentStaus(new UpdateRecurringPaymentStatus { Id = registered.Id, IsEnabled = true }, client.Id, ServiceLanguage.English)).Status);
            // Given the reference time passed as now and no other dates, the expected next payment
            // falls on day 28 of the following month at 20:59:59, the same day 28 as the stored
            // monthly date.
            Assert.Equal(new DateTime(2026, 4, 28, 20, 59, 59), await hyperPay.GetMonthlyDateOfNextPayment(null, null, client.PhoneNumber, now: new DateTime(2026, 3, 29)));
            // When a date is passed as the second argument, the expected result is
            // DateTime.MinValue rather than a computed date.
            Assert.Equal(DateTime.MinValue, await hyperPay.GetMonthlyDateOfNextPayment(null, new DateTime(2026, 4, 1), client.PhoneNumber, now: new DateTime(2026, 3, 29)));

            // Client id -1 does not own the recurring payment, so the soft delete throws
            // UnAuthorizedAccess, and the next assertion shows the entry is still listed.
            Assert.Equal(KSAExceptionCode.General.UnAuthorizedAccess, (await Assert.ThrowsAsync<KSAException>(() => hyperPay.SoftDeleteRecurringPayment(registered.Id, -1))).Code);
            Assert.Single(await hyperPay.GetAllRecurringPayments(client.Id, ServiceLanguage.English));
            await hyperPay.SoftDeleteRecurringPayment(registered.Id, client.Id);
            // After the owner's soft delete the client's listing is empty again.
            Assert.Empty(await hyperPay.GetAllRecurringPayments(client.Id, ServiceLanguage.English));
        }

        [Fact]
        public async Task PendingHyperPayPaymentsAreSweptAndRecheckedInTheBackground()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var hyperPay = services.GetHyperPayService();
            var payments = services.GetPaymentRepository();
            // Two separate checkouts: one will be declined, the other left unanswered and paid
            // later.
            var (_, _, declined) = await CheckOut(services);
            var (_, order, waiting) = await CheckOut(services);
            // Reads up to 1000 scheduled Hangfire jobs and keeps the first argument of each
            // RetryCheckStatus job, which is the payment id. The query is deferred, so each
            // Contains below reads the job storage again.
            var rechecks = JobStorage.Current.GetMonitoringApi().ScheduledJobs(0, 1000).Where(j => j.Value.Job.Method.Name == "RetryCheckStatus").Select(j => j.Value.Job.Args[0]);
            Assert.Contains(declined.PaymentId, rechecks);
            Assert.Contains(waiting.PaymentId, rechecks);

            HyperPayStandIn.Decline(declined.CheckoutId);
            // The sweep asks the gateway about every Pending payment. The declined one becomes
            // Failed; the unanswered one stays Pending.
            await hyperPay.UpdateStatusForAllPending();
            Assert.Equal(PaymentStatus.Failed, (await payments.Find(declined.PaymentId)).Status);
            Assert.Equal(PaymentStatus.Pending, (await payments.Find(waiting.PaymentId)).Status);

            HyperPayStandIn.Pay(waiting.CheckoutId);
            // Runs the scheduled recheck by hand. Paying here also creates the OTO delivery order.
            await ((HyperPayService)hyperPay).RetryCheckStatus(waiting.PaymentId);
            Assert.Equal(PaymentStatus.Paid, (await payments.Find(waiting.PaymentId)).Status);
            Assert.True(OTOStandIn.Orders.ContainsKey(order.OtoOrderId));
        }

        [Fact]
        public async Task APayfortPaymentFollowsTheGatewayRemindsTheClientAndTimesOutUnconfirmed()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            // IPaymentService resolves here to the Payfort implementation; the cast gives access
            // to its status, deletion and reminder methods.
            var payfort = (PayfortPaymentService)services.GetRequiredService<IPaymentService>();
            var payments = services.GetPaymentRepository();
            var client = await AddClient(services);
            var order = await AddShopOrder(services, client);
            // Each call makes a new Unconfirmed Payfort payment of 25 with its own merchant
            // reference, so the gateway calls for each payment stay apart.
            Payment NewPayment() => new Payment
            {
                ClientId = client.Id, AssociatedOrderId = order.OtoOrderId, MerchantReference = Guid.NewGuid().ToString("N"), Amount = 25m,
                Status = PaymentStatus.Unconfirmed, PaymentSystemType = PaymentSystemType.Payfort, CreatedDate = DateTime.UtcNow
            };
            var payment = await payments.Add(NewPayment());

            // Starts a transaction at the gateway without completing it.
            PayfortStandIn.Start(payment.MerchantReference);
            await payfort.UpdatePaymentStatus(payment, ServiceLanguage.English);
            var pending = await payments.Find(payment.Id);
            // A started but unpaid transaction leaves the payment Unconfirmed and stores the
            // gateway's transaction status "19". A JobId is stored, and no delivery order exists
            // yet.
            Assert.Equal((PaymentStatus.Unconfirmed, "19"), (pending.Status, pending.TransactionStatus));
            Assert.NotNull(pending.JobId);
            Assert.False(OTOStandIn.Orders.ContainsKey(order.OtoOrderId));

            // The gateway reports 2875 in minor units, and the stored amount becomes 28.75 (2875 /
            // 100), replacing the 25 the payment was created with.
            PayfortStandIn.Pay(payment.MerchantReference, 2875);
            await payfort.UpdatePaymentStatus(pending, ServiceLanguage.English);
            Assert.Equal((PaymentStatus.Paid, 28.75m), (await payments.Find(payment.Id)) is var paid ? (paid.Status, paid.Amount) : default);
            Assert.True(OTOStandIn.Orders.ContainsKey(order.OtoOrderId));

            // Deleting a paid payment changes nothing: its status stays Paid.
            await payfort.MarkPaymentAsDeleted(payment.Id);
            Assert.Equal(PaymentStatus.Paid, (await payments.Find(payment.Id)).Status);
            var unconfirmed = await payments.Add(NewPayment());
            // An unconfirmed payment is not removed; instead its status becomes TimedOut.
            await payfort.MarkPaymentAsDeleted(unconfirmed.Id);
            Assert.Equal(PaymentStatus.TimedOut, (await payments.Find(unconfirmed.Id)).Status);

            // A delivery order with its own random MSISDN lets the reminder's mail and SMS be told
            // apart from the client's own number.
            var simOrder = await services.GetOtoOrderRepository().Add(new OtoOrder
            {
                OtoOrderId = Guid.NewGuid().ToString("N").Substring(0, 12), ClientId = client.Id, MSISDN = NewNumber(), Type = OrderType.Delivery, BoughtItemName = "SIM", AddedDate = DateTime.UtcNow
            });
            // The reminder only needs the client id and the order id; it finds the order through
            // AssociatedOrderId.
            await payfort.SendSimActivationReminder(new Payment { ClientId = client.Id, AssociatedOrderId = simOrder.OtoOrderId }, ServiceLanguage.English);
            Assert.Contains("Subject: Collect Your Red Bull MOBILE Number", BackEndFixture.ReceivedMail(simOrder.MSISDN));
            // The SMS goes to the client's number prefixed with "966", and its text shows the
            // order's MSISDN in parentheses.
            Assert.Contains($"({simOrder.MSISDN})", string.Concat(SmscStandIn.Received.Where(m => m.To == "966" + client.PhoneNumber).Select(m => m.Text)));
        }

        [Fact]
        public async Task RechargeDenominationsAreManagedAndTheMobileListFollowsChanges()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRechargeDenominationService();
            // Counting first lets the later assertions hold whatever denominations earlier tests
            // or runs left behind.
            var before = (await service.GetAll(ServiceLanguage.English)).Items.Count();
            var large = await service.Create(new CreateRechargeDenominationRequest { Denomination = 100.456m, ValidityEN = "30 days", ValidityAR = "30 يوم" });
            var small = await service.Create(new CreateRechargeDenominationRequest { Denomination = 10m, ValidityEN = "7 days", ValidityAR = "7 أيام" });
            // The stored denomination is rounded to two decimals: 100.456 becomes 100.46.
            Assert.Equal(100.46m, (await service.Get(large.Id)).Denomination);

            var arabic = (await service.GetAll(ServiceLanguage.Arabic)).Items.ToList();
            Assert.Equal(before + 2, arabic.Count);
            // The mobile list is sorted by value, so 10 comes before 100.46. In Arabic the Arabic
            // validity text is returned.
            Assert.True(arabic.FindIndex(d => d.Id == small.Id) < arabic.FindIndex(d => d.Id == large.Id));
            Assert.Equal("7 أيام", arabic.Single(d => d.Id == small.Id).Validity);

            await service.Update(new UpdateRechargeDenominationRequest { Id = small.Id, Denomination = 15m, ValidityEN = "10 days", ValidityAR = "10 أيام" });
            // After the update the English listing shows the new validity text for the changed
            // entry.
            Assert.Equal("10 days", (await service.GetAll(ServiceLanguage.English)).Items.Single(d => d.Id == small.Id).Validity);

            var admin = await service.GetAll(new RechargeDenominationParameters { Denomination = 15m });
            Assert.Contains(admin.Items, d => d.Id == small.Id);
            var totals = await service.GetRechargeDenominationTotals(new RechargeDenominationParameters { PerPage = 1 });
            // With one item per page, the page count equals the item count, before + 2 for both.
            Assert.Equal((before + 2, before + 2), (totals.Count, totals.PageCount));

            await service.Delete(large.Id);
            // Once deleted, Get throws DenominationNotFound instead of returning null.
            var missing = await Assert.ThrowsAsync<KSAException>(() => service.Get(large.Id));
            Assert.Equal(KSAExceptionCode.RechargeDenomination.DenominationNotFound, missing.Code);
        }

        [Fact]
        public async Task RechargeDenominationErrorsAreReported()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRechargeDenominationService();
            // A null create model is rejected with NullModel. Null search parameters give
            // InvalidSearchParams. An unknown id such as -1 on update gives DenominationNotFound.
            Assert.Equal(KSAExceptionCode.General.NullModel, (await Assert.ThrowsAsync<KSAException>(() => service.Create(null))).Code);
            Assert.Equal(KSAExceptionCode.RechargeDenomination.InvalidSearchParams, (await Assert.ThrowsAsync<KSAException>(() => service.GetAll((RechargeDenominationParameters)null))).Code);
            Assert.Equal(KSAExceptionCode.RechargeDenomination.DenominationNotFound,
                (await Assert.ThrowsAsync<KSAException>(() => service.Update(new UpdateRechargeDenominationRequest { Id = -1 }))).Code);
        }

        [Fact]
        public async Task TransferDenominationsComeSortedWithTheTransferFees()
        {
            using var scope = _fixture.Scope();
            var repository = scope.ServiceProvider.GetRequiredService<ITransferDenominationRepository>();
            var fifty = await repository.Add(new TransferDenomination { Denomination = 50m });
            var five = await repository.Add(new TransferDenomination { Denomination = 5m });

            var response = await scope.ServiceProvider.GetTransferDenominationService().GetAll();

            // The transfer fee returned is read from BalanceTransfer:TransferFees in
            // configuration.
            Assert.Equal(_fixture.Configuration.GetValue<decimal>("BalanceTransfer:TransferFees"), response.TransferFees);
            var ids = response.Denominations.Select(d => d.Id).ToList();
            // Although 50 was added before 5, the list is sorted by ascending denomination, as the
            // next assertion checks for the whole list.
            Assert.True(ids.IndexOf(five.Id) < ids.IndexOf(fifty.Id));
            Assert.Equal(response.Denominations.OrderBy(d => d.Denomination).Select(d => d.Id), ids);
        }

        [Fact]
        public async Task RefundRequestsAreListedPerClaimCountedAndApproved()
        {
            using var scope = _fixture.Scope();
            var provider = scope.ServiceProvider;
            var repository = provider.GetRequiredService<IRefundRequestRepository>();
            // A random client id keeps this test's refund requests apart from other rows when
            // filtering by ClientId.
            var clientId = new Random().Next(100000, 900000);
            var valid = await repository.Add(new RefundRequest { ClientId = clientId, Msisdn = "966500000001", Amount = 20m, IsValid = true, AddedDate = DateTime.UtcNow });
            var invalid = await repository.Add(new RefundRequest { ClientId = clientId, Msisdn = "966500000002", Amount = 30m, IsValid = false, AddedDate = DateTime.UtcNow });
            // Two admin ids next to the client id are given different claims, so the listing can
            // be compared per claim.
            var caseManager = clientId + 1;
            var viewer = clientId + 2;
            await provider.GetRequiredService<IUserClaimRepository>().Add(UserClaim.NewActiveClaim(caseManager, AdminClaimType.CaseManagement));
            await provider.GetRequiredService<IUserClaimRepository>().Add(UserClaim.NewActiveClaim(viewer, AdminClaimType.AdminView));
            var service = provider.GetRefundRequestService();
            var filter = new RefundRequestParameters { ClientId = clientId };

            // With only CaseManagement a caller sees only valid requests. AdminView sees both,
            // with the later-added invalid request first.
            Assert.Equal(new[] { valid.Id }, (await service.GetAll(filter, caseManager)).Select(r => r.Id));
            Assert.Equal(new[] { invalid.Id, valid.Id }, (await service.GetAll(filter, viewer)).Select(r => r.Id));
            Assert.Equal(2, (await service.GetTotals(filter)).Count);

            // Approval is allowed here even for a request marked invalid, and it records the
            // acting admin.
            await service.UpdateStatus(invalid.Id, true, viewer);
            var stored = await repository.Find(invalid.Id);
            // The stored request has IsApproved set to true and ModifiedBy set to the viewer's id.
            Assert.Equal((true, viewer), (stored.IsApproved.Value, stored.ModifiedBy.Value));
            // Approving an unknown id such as -1 throws with code RefundRequest01.
            Assert.Equal(KSAExceptionCode.RefundRequest.RefundRequest01, (await Assert.ThrowsAsync<KSAException>(() => service.UpdateStatus(-1, true, viewer))).Code);
        }
    }
}
