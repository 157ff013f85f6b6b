/*
 * Drives the Huawei-facing services (customer, subscriber, order, offering, account, AR, billing,
 * inventory, recharge and utility) against HuaweiStandIn. The tests seed its in-memory Store
 * directly, then read it back to see what each call changed. Every test opens a scope on the
 * shared BackEndFixture. Billing tests first set the conversion settings through Billing, so a
 * stored 250000 surfaces as 25 and a requested 10 is stored as 100000. Plans and free units are
 * added through repositories, and the memory cache is compacted so the services re-read them.
 * Returned models, KSAException codes, outgoing request logs, SMSC messages and database rows are
 * all checked.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.API.Models.BenefitsSharing;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.SimUsageModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.OfferingServices;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.StandIns;
using Xunit;
using static TorroRex.Entities.API.Models.HuaweiModels.CreateSaleOrderRequest;

namespace TorroRex.Tests
{
    /// <summary>
    /// The BackEnd collection shares one BackEndFixture with the other back-end tests and keeps
    /// them from running in parallel.
    /// </summary>
    [Collection("BackEnd")]
    public class HuaweiAccountsAndBillingTests
    {
        private readonly BackEndFixture _fixture;

        public HuaweiAccountsAndBillingTests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Builds a nine-digit number: "5" followed by a random value from 10000000 up to but
        /// excluding 99999999, so each test works on its own line in the shared HuaweiStandIn
        /// store.
        /// </summary>
        private static string NewNumber()
        {
            return "5" + RandomNumberGenerator.GetInt32(10000000, 99999999);
        }

        /// <summary>
        /// Adds a customer and then a subscriber linked to it by CustId, and returns the
        /// subscriber. Without idNum the customer id is a fresh GUID, so seeded customers do not
        /// share one. Tests later set fields on the returned subscriber and expect the services to
        /// see them.
        /// </summary>
        private static HuaweiSubscriber Seed(string number, string idNum = null)
        {
            var customer = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = "Sara", LastName = "Ali", IdType = "1", IdNum = idNum ?? Guid.NewGuid().ToString("N") });
            return HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = number, CustId = customer.CustId, ICCID = "8996601" + number, PrimaryOfferingId = "1001" });
        }

        /// <summary>
        /// Builds a prepaid sale order for a new customer on primary offering 2001, carrying the
        /// given number, ICCID and external order id. The certificate IdNum is derived from the
        /// number.
        /// </summary>
        private static CreateSaleOrderRequest SaleOrder(string number, string iccid, string externalOrderId)
        {
            return new CreateSaleOrderRequest
            {
                Order = new SaleOrder { ExternalOrderId = externalOrderId, ServiceNumber = number },
                Customer = new SaleCustomer
                {
                    Name = new PersonName { FirstName = "Omar", LastName = "Saleh" },
                    Nationality = "SA",
                    Certificate = new SaleCertificate { IdType = IdType.Id, IdNum = "1" + number }
                },
                OrderItem = new SaleOrderItem
                {
                    Subscriber = new SaleSubscriber
                    {
                        Information = new SubscriberInformation { ServiceNum = number, ICCID = iccid, Language = "2", EsimFlag = "N" },
                        Account = new SaleAccount { IsDefaultAcct = 1, NewAccount = new SaleNewAccount { PaymentType = PaymentType.Prepaid, Currency = "1125", Name = new PersonName { FirstName = "Omar" } } },
                        PrimaryOffering = new SalePrimaryOffering { OfferingId = new OfferingIdInfo { OfferingId = "2001" } }
                    }
                }
            };
        }

        [Fact]
        public async Task CustomerInformationIsReadByNumberAndByHashedNationalId()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetCustomerHuaweiService();
            string number = NewNumber();
            string nationalId = "10" + number;
            // The customer is seeded with the AES-GCM hash of the national id under the configured
            // key. The lookup by raw id below succeeds only if the service hashes the id the same
            // way.
            var seeded = Seed(number, EncryptionHelper.ComputeAesGcmHash(nationalId, _fixture.Configuration["Huawei:EncryptionKey"]));

            var byNumber = await service.QueryCustomerInformation(number);
            Assert.Equal(seeded.CustId, byNumber.CustId);
            Assert.Equal("Sara", byNumber.Name.FirstName);

            // Passing a nationality switches the lookup from service number to national id; both
            // must find the same customer.
            var byId = await service.QueryCustomerInformation(nationalId, new Nationality { SematiNationalityId = 113 });
            Assert.Equal(seeded.CustId, byId.CustId);

            var log = await scope.ServiceProvider.GetRequiredService<IOutgoingLogEntryRepository>().GetAll();
            // The outgoing log must hold a successful Huawei call whose request carries the number
            // but not the password string.
            Assert.Contains(log, l => l.ThirdParty == "Huawei" && l.IsFail == false && l.Request.Contains(number) && !l.Request.Contains("local-huawei-password"));
        }

        [Fact]
        public async Task BssErrorCodesBecomeTheServiceExceptions()
        {
            using var scope = _fixture.Scope();
            var customers = scope.ServiceProvider.GetCustomerHuaweiService();
            var subscribers = scope.ServiceProvider.GetSubscriberHuaweiService();

            // Random unseeded numbers make HuaweiStandIn answer with its not-found errors.
            // Assert.Same demands the very KSAExceptionCode instance, not merely an equal one.
            var noCustomer = await Assert.ThrowsAsync<KSAException>(() => customers.QueryCustomerInformation(NewNumber()));
            Assert.Same(KSAExceptionCode.Huawei230015, noCustomer.Code);
            var noSubscriber = await Assert.ThrowsAsync<KSAException>(() => subscribers.QuerySubInfo(NewNumber()));
            Assert.Same(KSAExceptionCode.Huawei230018, noSubscriber.Code);
            // An empty number is refused before any call with a client-side code, compared here by
            // equality.
            var noNumber = await Assert.ThrowsAsync<KSAException>(() => customers.QueryCustomerInformation(""));
            Assert.Equal(KSAExceptionCode.Client.NoServiceNumber, noNumber.Code);

            var log = await scope.ServiceProvider.GetRequiredService<IOutgoingLogEntryRepository>().GetAll();
            // The failed call is logged with IsFail set and the HuaweiStandIn error text in its
            // response.
            Assert.Contains(log, l => l.IsFail == true && l.Response.Contains(HuaweiStandIn.SUBSCRIBER_DOES_NOT_EXIST));
        }

        [Fact]
        public async Task SubscriberIsQueriedAndChanged()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetSubscriberHuaweiService();
            string number = NewNumber();
            var seeded = Seed(number);

            // QueryEntityIds takes the number with a 966 prefix and the change request takes +966,
            // while QuerySubInfo takes the bare number; all three reach the same seeded line.
            var ids = await service.QueryEntityIds("966" + number);
            Assert.Equal(seeded.AcctId, ids.AcctId);
            await service.ChangeSubscriberInformation(new ChangeSubscriberInformation { PhoneNumber = "+966" + number, Language = "2", IMEI = "356938035643809" });
            var info = await service.QuerySubInfo(number);
            Assert.Equal("2", info.Subscriber.Language);
            Assert.Equal("356938035643809", info.Subscriber.IMEI);
            var all = await service.QuerySubscriberAllInfo(new QuerySubscriberAllInformationRequest(number, true));
            Assert.Equal(seeded.ICCID, all.Subscriber.ICCID);
            // Setting the status directly on the seeded subscriber is enough for QueryMNPOrder to
            // report it.
            seeded.MnpOrderStatus = "Completed";
            Assert.Equal("Completed", (await service.QueryMNPOrder(number)).OrderStatus);
            // A null number is refused with a KSAException.
            await Assert.ThrowsAsync<KSAException>(() => service.QueryEntityIds(null));
        }

        [Fact]
        public async Task SalesOrderCreatesTheLineAndIsRetrievedAndItsSimChanged()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetOrderHuaweiService();
            string number = NewNumber();
            string externalOrderId = Guid.NewGuid().ToString("N");

            // Creating the order adds the line to the HuaweiStandIn store, with the returned SubId
            // and the order's primary offering 2001.
            var created = await service.CreateSalesOrder(SaleOrder(number, "89966010" + number, externalOrderId));
            var subscriber = HuaweiStandIn.Store.FindSubscriber(number);
            Assert.Equal(created.SubId, subscriber.SubId);
            Assert.Equal("2001", subscriber.PrimaryOfferingId);

            var retrieved = await service.RetrieveOrder(created.OrderId);
            Assert.Equal(externalOrderId, retrieved.Single().ExternalOrderId);

            // Reusing the external order id, even with a new number and ICCID, is refused with
            // Huawei230764.
            var repeated = await Assert.ThrowsAsync<KSAException>(() => service.CreateSalesOrder(SaleOrder(NewNumber(), "89966011" + number, externalOrderId)));
            Assert.Same(KSAExceptionCode.Huawei230764, repeated.Code);

            // The MSISDN goes in with +966, and the stored ICCID becomes the new one.
            await service.ChangeSubSIMReq(new ChangeSubSIMRequest { MSISDN = "+966" + number, NewICCID = "89966019" + number, EsimFlag = "N" });
            Assert.Equal("89966019" + number, HuaweiStandIn.Store.FindSubscriber(number).ICCID);
            // An empty order id is refused.
            await Assert.ThrowsAsync<KSAException>(() => service.RetrieveOrder(""));
        }

        [Fact]
        public async Task MultiSimOrderJoinsTheMainAccountAndOrdersGoThroughTheirPools()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetOrderHuaweiService();
            string main = NewNumber();
            string extra = NewNumber();
            var created = await service.CreateSalesOrder(SaleOrder(main, "89966020" + main, Guid.NewGuid().ToString("N")));

            var extraOrder = SaleOrder(extra, "89966021" + extra, Guid.NewGuid().ToString("N"));
            // Pointing the second order at the first customer, and through
            // CreateMultiSimSalesOrder at its account, makes the extra line share both ids.
            extraOrder.Order.ExistingCustId = created.CustId.ToString();
            await service.CreateMultiSimSalesOrder(extraOrder, created.AcctId.ToString(), false);
            var extraLine = HuaweiStandIn.Store.FindSubscriber(extra);
            Assert.Equal(created.AcctId, extraLine.AcctId);
            Assert.Equal(created.CustId, extraLine.CustId);

            // Only sale-order requests are kept; the null-conditional skips log entries that have
            // no request body.
            var log = (await scope.ServiceProvider.GetRequiredService<IOutgoingLogEntryRepository>().GetAll()).Where(l => l.Request?.Contains("CreateSaleOrderReqMsg") == true).ToList();
            // The first order goes out with operator NewPoolOperator and channel APPNEW. The
            // joined line's order carries no operator and uses the APP channel.
            Assert.Contains(log, l => l.Request.Contains(main) && l.Request.Contains("<com:OperatorId>NewPoolOperator</com:OperatorId>") && l.Request.Contains("<com:Channel>APPNEW</com:Channel>"));
            Assert.Contains(log, l => l.Request.Contains(extra) && !l.Request.Contains("OperatorId") && l.Request.Contains("<com:Channel>APP</com:Channel>"));

            // The ICCID already belongs to the extra line, so moving the main line onto it fails
            // with Huawei820178.
            var inUse = await Assert.ThrowsAsync<KSAException>(() => service.ChangeSubSIMReq(new ChangeSubSIMRequest { MSISDN = main, NewICCID = "89966021" + extra, EsimFlag = "N" }));
            Assert.Same(KSAExceptionCode.Huawei820178, inUse.Code);
        }

        [Fact]
        public async Task SupplementaryOfferingsAreSubscribedListedAndCancelled()
        {
            using var scope = _fixture.Scope();
            var offerings = scope.ServiceProvider.GetOfferingHuaweiService();
            var number = NewNumber();
            // The seeded line gets offering 1001 as its purchased primary offering, which
            // QueryPurchasedPrimaryOffering reads back for the 966-prefixed number.
            Seed(number).Offerings.Add(new HuaweiOffering { OfferingId = "1001", Primary = true, PurchaseSeq = 1 });
            var offeringId = "77" + RandomNumberGenerator.GetInt32(100000, 999999);
            // The supplementary offering is added as a secondary plan row, and the cache is
            // compacted right after so the service sees the new row.
            await scope.ServiceProvider.GetSecondaryPlanRepository().Add(new SecondaryPlan { OfferingId = offeringId, OfferingName = "Blue Data 10GB", Price = 25 });
            ((MemoryCache)scope.ServiceProvider.GetRequiredService<IMemoryCache>()).Compact(1.0);

            Assert.Equal("1001", (await offerings.QueryPurchasedPrimaryOffering("966" + number)).OfferingId);
            var subscribed = await offerings.ChangeSupplementaryOffering(new ChangeSupplementaryOfferingRequest { PhoneNumber = number, NewOfferId = offeringId });
            Assert.False(string.IsNullOrEmpty(subscribed.OrderId));
            Assert.Contains(await offerings.QueryPurchasedSupplementaryOfferings(number), o => o.OfferingId == offeringId);
            // Subscribing to an offering the line already holds throws.
            await Assert.ThrowsAsync<KSAException>(() => offerings.ChangeSupplementaryOffering(new ChangeSupplementaryOfferingRequest { PhoneNumber = number, NewOfferId = offeringId }));

            await offerings.CancelSupplementaryOffering(new CancelOffering { PhoneNumber = number, OfferingId = offeringId });
            Assert.DoesNotContain(await offerings.QueryPurchasedSupplementaryOfferings(number), o => o.OfferingId == offeringId);
            // A null request to change the primary offering fails with Huawei.InvalidRequest.
            Assert.Equal(KSAExceptionCode.Huawei.InvalidRequest, (await Assert.ThrowsAsync<KSAException>(() => offerings.ChangePrimaryOffering(null))).Code);
        }

        /// <summary>
        /// Sets the SAR-to-points factor, the decimal factor and the divisor to 10000 and the VAT
        /// rate to 1. It then empties the memory cache so services read these values instead of
        /// cached ones. With them, a stored 250000 reads as 25.
        /// </summary>
        private static async Task<IServiceProvider> Billing(IServiceScope scope)
        {
            var services = scope.ServiceProvider;
            await PlansTests.EnsureSetting(services, SettingsType.Huawei_Sar_To_Huawei_Point_Conversion_Factor, "10000");
            await PlansTests.EnsureSetting(services, SettingsType.DecimalFactor, "10000");
            await PlansTests.EnsureSetting(services, SettingsType.ValueToDevideBy, "10000");
            await PlansTests.EnsureSetting(services, SettingsType.VatRate, "1");
            ((MemoryCache)services.GetRequiredService<IMemoryCache>()).Compact(1.0);
            return services;
        }

        /// <summary>
        /// Adds a primary plan under a random 71-prefixed offering id, priced 100 unless given,
        /// then compacts the cache so plan lookups find it.
        /// </summary>
        private static async Task<PrimaryPlan> Plan(IServiceProvider services, PaymentType paymentType, decimal price = 100)
        {
            var offering = "71" + RandomNumberGenerator.GetInt32(1000000, 9999999);
            var plan = await services.GetPrimaryPlanRepository().Add(new PrimaryPlan { OfferingId = offering, Price = price, PaymentType = paymentType, NameEN = "Plan " + offering, DisplayNameEN = "Plan " + offering });
            ((MemoryCache)services.GetRequiredService<IMemoryCache>()).Compact(1.0);
            return plan;
        }

        /// <summary>
        /// Seeds a line on the plan: sets its primary offering and records it as a purchased
        /// primary offering, with a sequence number taken from the store.
        /// </summary>
        private static HuaweiSubscriber SeedOn(string number, PrimaryPlan plan)
        {
            var line = Seed(number);
            line.PrimaryOfferingId = plan.OfferingId;
            line.Offerings.Add(new HuaweiOffering { OfferingId = plan.OfferingId, Primary = true, PurchaseSeq = HuaweiStandIn.Store.NextId() });
            return line;
        }

        /// <summary>
        /// Reuses the free unit with this type id if one exists, else adds it with the given
        /// division. The division turns stored units into shown amounts: 2048 with division 1024
        /// shows as 2.
        /// </summary>
        private static async Task<FreeUnit> EnsureFreeUnit(IServiceProvider services, string typeId, long division)
        {
            var units = services.GetRequiredService<IFreeUnitRepository>();
            var unit = await units.GetByTypeId(typeId) ?? await units.Add(new FreeUnit { TypeId = typeId, TypeName = typeId, NameEN = typeId, NameAR = typeId, Division = division });
            ((MemoryCache)services.GetRequiredService<IMemoryCache>()).Compact(1.0);
            return unit;
        }

        [Fact]
        public async Task AccountBalanceFreeUnitsUnbilledAmountAndInformationAreRead()
        {
            using var scope = _fixture.Scope();
            var services = await Billing(scope);
            var account = services.GetAccountHuaweiService();
            string number = NewNumber();
            var plan = await Plan(services, PaymentType.Postpaid);
            var unit = await EnsureFreeUnit(services, "C_H1_" + number, 1024);
            var line = SeedOn(number, plan);
            line.Balance = 250000;
            line.Unbilled = 120000;
            line.FreeUnits[unit.TypeId] = 2048;

            // Balance 250000 and unbilled 120000 are divided by 10000 into 25 and 12. The free
            // unit shows 2048 / 1024 = 2, tagged with the plan's offering.
            var balance = await account.QueryBalanceAndFreeUnit("966" + number, ServiceLanguage.English);
            Assert.Equal((line.AcctId.ToString(), 25m), (balance.AccountDetails.AcctId, balance.AccountDetails.TotalAmount));
            Assert.Equal(12m, balance.AccountDetails.UnBilledCharges.UnbilledAmount);
            var free = Assert.Single(balance.FreeUnit);
            Assert.Equal((unit.TypeId, 2m, plan.OfferingId), (free.TypeId, free.UnusedAmount, free.OfferingId));
            // QueryUnBilledAmount returns the stored 120000 without conversion.
            Assert.Equal(120000m, await account.QueryUnBilledAmount(new UnbilledAmountRequest { PhoneNumber = number }, null));
            Assert.Equal(line.AcctId.ToString(), (await account.QueryAccountInformation(number)).AccountKey);

            // A free unit whose offering is not among the purchased supplementary offerings is shown as cancelled.
            Assert.True(Assert.Single((await account.QueryPurchasedSupplementaryOfferings(number, ServiceLanguage.English, null)).FreeUnit).IsCancelled);
            await Assert.ThrowsAsync<KSAException>(() => account.QueryAccountInformation(""));
        }

        [Fact]
        public async Task AccountsReceivableChargesPaysAdjustsAndTransfers()
        {
            using var scope = _fixture.Scope();
            var services = await Billing(scope);
            var ar = services.GetArHuaweiService();
            string number = NewNumber(), friend = NewNumber();
            var plan = await Plan(services, PaymentType.Prepaid);
            var coins = await EnsureFreeUnit(services, "C_60001", 1);
            var line = SeedOn(number, plan);
            line.Balance = 1000000;
            line.FreeUnits["C_60001"] = 30 * coins.Division;
            var other = SeedOn(friend, plan);

            // The line holds 30 coins (30 × division units), so asking for 20 is sufficient and
            // asking for 40 is not.
            var details = await ar.GetClientAccountDetails(number, 20, AdjustmentProductType.Gigagoins);
            Assert.Equal((true, 30m), (details.IsSufficientAmount, details.TotalGigacoinsAmount.Value));
            Assert.False((await ar.GetClientAccountDetails(number, 40, AdjustmentProductType.Gigagoins)).IsSufficientAmount);
            // Adjusting by more than the coins held fails with Huawei_Balance_Not_Enough.
            // Adjusting by 20 takes 20 × division units and leaves 10 × division, while the money
            // balance stays at 1000000.
            Assert.Equal(KSAExceptionCode.Huawei_Balance_Not_Enough, (await Assert.ThrowsAsync<KSAException>(() => ar.MakeAdjustment(details, 40, AdjustmentProductType.Gigagoins))).Code);
            Assert.NotNull(await ar.MakeAdjustment(details, 20, AdjustmentProductType.Gigagoins));
            Assert.Equal((1000000m, 10m * coins.Division), (line.Balance, line.FreeUnits["C_60001"]));

            // The VAT adjustment adds its amount unconverted: 1000000 + 500 = 1000500. The payment
            // of 10 is scaled by 10000: 1000500 + 100000 = 1100500.
            await ar.VATAdjustment(500, number);
            Assert.Equal(1000500, line.Balance);
            var paid = await ar.MakePayment(10, line.AcctId.ToString(), default);
            Assert.Equal(10m, paid.Amount);
            Assert.Equal(1100500, line.Balance);

            // A denomination of 5 reaches the friend as 50000 stored units. The transferee may be
            // given with the 966 prefix.
            var denomination = await services.GetRequiredService<ITransferDenominationRepository>().Add(new TransferDenomination { Denomination = 5 });
            var request = new TransferBalanceRequest { TransfereeMsisdn = "966" + friend, TransferDenominationId = denomination.Id };
            await ar.ValidateBalanceTransfer(number, request);
            // Sending to one's own number, or to a number no customer holds, fails with the
            // matching balance-transfer codes.
            Assert.Equal(KSAExceptionCode.BalanceTransfer_Transferor_Same_As_Transferee, (await Assert.ThrowsAsync<KSAException>(() => ar.ValidateBalanceTransfer(number, new TransferBalanceRequest { TransfereeMsisdn = number }))).Code);
            Assert.Equal(KSAExceptionCode.Huawei_Transferee_Customer_Not_Found, (await Assert.ThrowsAsync<KSAException>(() => ar.ValidateBalanceTransfer(number, new TransferBalanceRequest { TransfereeMsisdn = NewNumber() }))).Code);
            var clientId = RandomNumberGenerator.GetInt32(100000, 999999);
            // TransferBalance is given only a client id; this row links that client to the sending
            // line.
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = clientId, PhoneNumber = number });
            await ar.TransferBalance(request, clientId);
            Assert.Equal(50000m, other.Balance);
            // The recorded transfer keeps the friend's number without the 966 prefix and the
            // unconverted amount 5.
            Assert.Contains(await services.GetRequiredService<IBalanceTransferRepository>().GetAll(), t => t.TransferorClientId == clientId && t.TransfereeMsisdn == friend && t.Amount == 5);

            // Sharing 2 of the 3 units of the type configured for data leaves 1 on the sender and
            // gives 2 to the friend. The friend gets an SMS that names the sender.
            line.FreeUnits["C_DATA_H1"] = 3;
            await ar.TransferBenefit(new ShareRequest { TransfereeMsisdn = friend, TransfereeNickName = "Sam", Benefits = new() { new BenefitDto { BenefitType = (int)SharedBenefitsType.Data, SharedCount = 2 } } },
                new ClientMsisdn { ClientId = clientId, PhoneNumber = number }, new SharedBenefitsConfiguration { Data = "C_DATA_H1" }, plan.OfferingId, ServiceLanguage.English);
            Assert.Equal((1m, 2m), (line.FreeUnits["C_DATA_H1"], other.FreeUnits["C_DATA_H1"]));
            Assert.Contains(SmscStandIn.Received, m => m.To.EndsWith(friend) && m.Text.Contains(number));
        }

        [Fact]
        public async Task BillsTheirDetailsTheBillFileCallRecordsAndTheDueBalanceAreRead()
        {
            using var scope = _fixture.Scope();
            var services = await Billing(scope);
            var billing = services.GetBillingHuaweiService();
            string number = NewNumber();
            var line = SeedOn(number, await Plan(services, PaymentType.Postpaid));
            // Builds the bill cycle id for the first day of the previous month in yyyyMMdd form;
            // the invoice date appends a zero time of day.
            string lastCycle = DateTime.UtcNow.AddMonths(-1).ToString("yyyyMM") + "01";
            string file = "bill-" + number + ".pdf";
            line.Invoices.Add(new HuaweiInvoice { InvoiceNo = "INV" + number, BillCycleId = lastCycle, InvoiceAmount = 1150000, OpenAmount = 1150000, InvoiceDate = DateTime.UtcNow.AddMonths(-1).ToString("yyyyMM") + "01000000", FileName = file });
            // An older invoice with nothing open, expected among the paid bills while the open one
            // is pending.
            line.Invoices.Add(new HuaweiInvoice { InvoiceNo = "OLD" + number, BillCycleId = "20200101", InvoiceAmount = 500000, OpenAmount = 0, InvoiceDate = "20200101000000" });
            // Two call records start today in the previous month's cycle, with different service
            // types and charges.
            line.Cdrs.Add(new HuaweiCdr { BillCycleId = lastCycle, ServiceType = "1", StartTime = DateTime.UtcNow.ToString("yyyyMMdd") + "100000", Charge = 20000, Volume = 60, MeasureUnit = 1 });
            line.Cdrs.Add(new HuaweiCdr { BillCycleId = lastCycle, ServiceType = "2", StartTime = DateTime.UtcNow.ToString("yyyyMMdd") + "110000", Charge = 10000, Volume = 1, MeasureUnit = 2 });
            // Registers file content under the invoice's FileName so the bill file query can find
            // it.
            HuaweiStandIn.BillFiles[file] = new byte[] { 37, 80, 68, 70 };

            // The open amount 1150000 is read as 115.
            var history = await billing.QueryBillHistory(new QueryInvoiceRequest(number, PaymentType.FixedBill));
            Assert.Equal(115m, Assert.Single(history.PendingBills).InvoiceAmount);
            Assert.Equal("OLD" + number, Assert.Single(history.PaidBills).InvoiceNumber);
            var due = await billing.QueryDueBalance(new UnbilledAmountRequest { PhoneNumber = number, PaymentType = PaymentType.FixedBill });
            Assert.Equal((115m, "INV" + number), (due.DueBalance, due.InvoiceNumber));
            // Both records of the cycle come back as service charges, and the invoice amount again
            // reads 115.
            var details = await billing.QueryBillDetails(new QueryCDRRequest { PhoneNumber = number, BillCycleId = lastCycle, FetchRowNum = 100 }, ServiceLanguage.English);
            Assert.Equal((2, 115m), (details.ServiceCharges.Count, details.InvoiceAmount));
            // Records starting today are expected in the order 1 then 2.
            var records = await billing.QueryCDR(new SimUsageFilterRequest { MSISDN = number, StartTime = DateTime.UtcNow.Date });
            Assert.Equal(new[] { "1", "2" }, records.Select(r => r.ServiceType));

            // GetSimUsage is given a client id, so the client and its number link are stored
            // first.
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), Email = number + "@example.com", PhoneNumber = number });
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = number });
            // SIM usage sums the day's records by kind: local calls in minutes, local data in GB.
            line.Cdrs.Add(new HuaweiCdr { BillCycleId = lastCycle, ServiceType = "10", StartTime = DateTime.UtcNow.ToString("yyyyMMdd") + "120000", Volume = 150, MeasureUnit = 1003 });
            // 1610612736 / 1073741824 = 1.5, the expected local data in GB; the call record with
            // volume 150 is expected to read as 3.
            line.Cdrs.Add(new HuaweiCdr { BillCycleId = lastCycle, ServiceType = "31", StartTime = DateTime.UtcNow.ToString("yyyyMMdd") + "130000", Volume = 1610612736, MeasureUnit = 1106 });
            var usage = await billing.GetSimUsage(new SimUsageFilterRequest { StartTime = DateTime.UtcNow.Date }, client.Id, null);
            Assert.Equal((number, 3d, 1.5d), (usage.MSISDN, usage.Calls.Local.TotalUsage, usage.Data.LocalUsageInGB));
            var bill = await billing.QueryBillHistoryFile(new BillFileRequest { Msisdn = number, BillCycleId = lastCycle });
            Assert.EndsWith(".pdf", bill.BillFilePath);
            // After these calls the client row holds the line's account id as HuaweiAccountId.
            Assert.Equal(line.AcctId.ToString(), (await services.GetClientRepository().Get(client.Id)).HuaweiAccountId);
        }

        [Fact]
        public async Task NumbersArePickedAndUnpickedAndSimStatusIsRead()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var inventory = services.GetRequiredService<IInventoryHuaweiService>();
            // A client in the new pool; the legacy client further down has IsNewPool unset.
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), Email = Guid.NewGuid().ToString("N") + "@example.com", IsNewPool = true });
            string prefix = "59" + RandomNumberGenerator.GetInt32(100000, 999999);
            foreach (var n in new[] { prefix + "1", prefix + "2", prefix + "3" })
            {
                // The number ending in 3 is Silver and the other two are Gold.
                HuaweiStandIn.Store.Numbers[n] = new HuaweiNumber { ServiceNumber = n, Level = n.EndsWith("3") ? (int)NumberTiers.Silver : (int)NumberTiers.Gold };
            }

            // Asking for up to 5 Gold numbers under the prefix returns the two Gold ones and skips
            // the Silver one. They are marked picked in the store, and the pick is logged for the
            // client.
            var picked = await inventory.QueryAvailableNumbers(BrireroSimType.ESIM, prefix, NumberTiers.Gold, 5, client.Id);
            Assert.Equal(new[] { long.Parse(prefix + "1"), long.Parse(prefix + "2") }, picked.AvailableNumbers);
            Assert.True(HuaweiStandIn.Store.Numbers[prefix + "1"].Picked);
            Assert.True((await services.GetRequiredService<IPickedMsisdnLogRepository>().GetPickedByMsisdnAndClientId(prefix + "1", client.Id)).IsPick);

            // Unpicking takes the 966-prefixed number, reports OperResult "0" and clears the
            // picked flag.
            var unpicked = await inventory.UnpickMsisdnList(new() { "966" + prefix + "1" });
            Assert.Equal("0", Assert.Single(unpicked).OperResult);
            Assert.False(HuaweiStandIn.Store.Numbers[prefix + "1"].Picked);
            // Picking a number the store does not have fails with the code
            // UnpickMsisdnUnsuccessful.
            Assert.Equal(KSAExceptionCode.Huawei.UnpickMsisdnUnsuccessful, (await Assert.ThrowsAsync<KSAException>(() => inventory.QueryOperateMsisdn(MsisdnOperationType.Pick, prefix + "9", client.Id, BrireroSimType.ESIM))).Code);

            string iccid = "8996604" + prefix;
            HuaweiStandIn.Store.Sims[iccid] = new HuaweiSim { ICCID = iccid, IMSI = "42001" + prefix, PUK = "12345678" };
            // With client id 0 and the right PUK the SIM's IMSI is returned. A wrong PUK for the
            // real client fails with WrongICCIDOrWrongPUK.
            Assert.Equal("42001" + prefix, (await inventory.QuerySIMStatus(iccid, 0, "12345678")).IMSI);
            Assert.Equal(KSAExceptionCode.Huawei.WrongICCIDOrWrongPUK, (await Assert.ThrowsAsync<KSAException>(() => inventory.QuerySIMStatus(iccid, client.Id, "00000000"))).Code);

            // a client whose pool was never set is served from the old pool
            var legacy = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), Email = Guid.NewGuid().ToString("N") + "@example.com" });
            Assert.Equal("42001" + prefix, (await inventory.QuerySIMStatus(iccid, legacy.Id, "12345678")).IMSI);
            // prefix + "1" was unpicked above, so it is offered again, here for a Green SIM.
            Assert.Contains(long.Parse(prefix + "1"), (await inventory.QueryAvailableNumbers(BrireroSimType.Green, prefix, NumberTiers.Gold, 5, legacy.Id)).AvailableNumbers);
        }

        [Fact]
        public async Task PaymentTypeAndPostponedCreditLimitsAreChanged()
        {
            using var scope = _fixture.Scope();
            var services = await Billing(scope);
            var offerings = services.GetOfferingHuaweiService();
            string number = NewNumber();
            var prepaid = await Plan(services, PaymentType.Prepaid);
            var postpaid = await Plan(services, PaymentType.Postpaid);
            var line = SeedOn(number, prepaid);
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), Email = number + "@example.com", FirstName = "Sara" });
            // Sets the factor between stored model amounts and plan prices, read by the
            // payment-type change.
            await PlansTests.EnsureSetting(services, SettingsType.HuaweiModelToPriceFactor, "10000");

            // Moving from the prepaid plan to the postpaid one succeeds and sets the line's
            // PaymentType to "1".
            Assert.Equal(HuaweiStandIn.SUCCESS, await offerings.ChangePaymentType(new ChangeOffering { PhoneNumber = "966" + number, NewOfferId = postpaid.OfferingId }, prepaid, client));
            Assert.Equal("1", line.PaymentType);
            // An offering id with no plan fails with Plan.PlanDoesntExist.
            Assert.Equal(KSAExceptionCode.Plan.PlanDoesntExist, (await Assert.ThrowsAsync<KSAException>(() => offerings.ChangePaymentType(new ChangeOffering { PhoneNumber = number, NewOfferId = "none" }, prepaid, client))).Code);

            var postponed = services.GetRequiredService<IPostpondedCreditLimitRepository>();
            // Three postponed limits: one due yesterday, one due next month and one due yesterday
            // on a number the store does not know.
            var ready = await postponed.Add(new PostpondedCreditLimit { Msisdn = number, NewCreditLimit = 300, Status = PostpondedCreditLimitStatus.New, ReadyDate = DateTime.UtcNow.AddDays(-1), ClientId = client.Id });
            var later = await postponed.Add(new PostpondedCreditLimit { Msisdn = number, NewCreditLimit = 900, Status = PostpondedCreditLimitStatus.New, ReadyDate = DateTime.UtcNow.AddMonths(1), ClientId = client.Id });
            var unknown = await postponed.Add(new PostpondedCreditLimit { Msisdn = NewNumber(), NewCreditLimit = 300, Status = PostpondedCreditLimitStatus.New, ReadyDate = DateTime.UtcNow.AddDays(-1), ClientId = client.Id });
            // ChangeCreditLimit takes no arguments and works from the stored rows. Of these three
            // rows, the due one on the known line is posted, with 300 scaled by 10000 to 3000000,
            // and the future one stays New.
            await offerings.ChangeCreditLimit();
            Assert.Equal(3000000m, line.CreditLimit);
            Assert.Equal(PostpondedCreditLimitStatus.Posted, (await postponed.Find(ready.Id)).Status);
            Assert.Equal(PostpondedCreditLimitStatus.New, (await postponed.Find(later.Id)).Status);
            // the BSS refuses a number it doesn't know: that limit is in error, not posted
            Assert.Equal(PostpondedCreditLimitStatus.Error, (await postponed.Find(unknown.Id)).Status);
        }

        [Fact]
        public async Task PrimaryOfferingIsChangedToOneOnSaleWithItsFeeAndTheModeOfThePlan()
        {
            using var scope = _fixture.Scope();
            var services = await Billing(scope);
            var offerings = services.GetOfferingHuaweiService();
            string number = NewNumber(), onSale = "74" + RandomNumberGenerator.GetInt32(1000000, 9999999);
            var line = SeedOn(number, await Plan(services, PaymentType.Postpaid));
            // Offers a plan with status "R" and costs 1150000 monthly and 600000 one-time.
            SalesAppStandIn.Plans[onSale] = new SalesAppStandIn.Offering { Id = onSale, NameEn = "Plan " + onSale, OfferingStatus = "R", MonthlyCost = 1150000, OneTimeCost = 600000 };

            var available = Assert.Single(await offerings.QueryAvailablePrimaryOfferings("966" + number), o => o.OfferingId == onSale);
            // Status "R" is read as Retention, and both costs pass through unconverted.
            Assert.Equal((OfferingStatus.Retention, 1150000m, 600000m), (available.OfferingStatus, available.MonthlyCost, available.OneTimeCost));
            // Listing without a number returns the on-sale plan as well.
            Assert.Contains(await offerings.QueryAvailablePrimaryOfferings(), o => o.OfferingId == onSale);

            // An offering that is not available fails with Offer.AvailablePrimaryOfferingNotExist.
            Assert.Equal(KSAExceptionCode.Offer.AvailablePrimaryOfferingNotExist, (await Assert.ThrowsAsync<KSAException>(() => offerings.ChangePrimaryOffering(new ChangeOffering { PhoneNumber = number, NewOfferId = "none" }))).Code);
            string orderId = await offerings.ChangePrimaryOffering(new ChangeOffering { PhoneNumber = "966" + number, NewOfferId = onSale });
            Assert.Equal(onSale, line.PrimaryOfferingId);
            // a postpaid plan changes at the next bill cycle (mode 1), and one that sends no initial balance is charged the fee
            var sent = (await services.GetRequiredService<IOutgoingLogEntryRepository>().GetAll()).Single(l => l.Request?.Contains("ChangePrimaryOfferingReqMsg") == true && l.Request.Contains(number));
            Assert.Contains("<com:Mode>1</com:Mode>", sent.Request);
            Assert.Contains("<com:Amount>600000</com:Amount>", sent.Request);
            // The returned order id is the one in the logged response.
            Assert.Contains(orderId, sent.Response);
        }

        [Fact]
        public async Task RechargeByCashAndVoucherAdjustAndShowTheLog()
        {
            using var scope = _fixture.Scope();
            var services = await Billing(scope);
            var recharge = services.GetRechargeHuaweiService();
            string number = NewNumber();
            var line = SeedOn(number, await Plan(services, PaymentType.Prepaid));
            // One order marked as paid in cash and one with no payment status, both for this
            // number.
            var order = await services.GetOtoOrderRepository().Add(new OtoOrder { OtoOrderId = "RC" + number, MSISDN = number, PaymentStatus = DeliveryPaymentStatus.CASH });
            var unpaid = await services.GetOtoOrderRepository().Add(new OtoOrder { OtoOrderId = "RU" + number, MSISDN = number });

            // Recharging 20 stores 200000, and the old and new balances come back converted as 0
            // and 20.
            var cash = await recharge.RechargeInvoiceByCash(new RechargeModel { PhoneNumber = "966" + number, AssociatedOrderId = order.OtoOrderId }, 20);
            Assert.Equal((0m, 20m), (cash.OldBalance, cash.NewBalance));
            Assert.Equal(200000m, line.Balance);
            // The unpaid order fails with Order_PaymentNotDoneYet, and a number other than the
            // order's fails with RechargeDenomination_PhoneNumberInvalid.
            Assert.Equal(KSAExceptionCode.Order_PaymentNotDoneYet, (await Assert.ThrowsAsync<KSAException>(() => recharge.RechargeInvoiceByCash(new RechargeModel { PhoneNumber = number, AssociatedOrderId = unpaid.OtoOrderId }, 20))).Code);
            Assert.Equal(KSAExceptionCode.RechargeDenomination_PhoneNumberInvalid, (await Assert.ThrowsAsync<KSAException>(() => recharge.RechargeInvoiceByCash(new RechargeModel { PhoneNumber = NewNumber(), AssociatedOrderId = order.OtoOrderId }, 20))).Code);

            // HuaweiStandIn gets the configured encryption key before any voucher PIN is sent to
            // it.
            HuaweiStandIn.Store.PinKey = _fixture.Configuration["Huawei:EncryptionKey"];
            string pin = RandomNumberGenerator.GetInt32(10000000, 99999999).ToString();
            HuaweiStandIn.Store.Vouchers[pin] = new HuaweiVoucher { FaceValue = 100000 };
            // Face value 100000 tops up 10 and takes the balance from 20 to 30. The voucher is
            // marked used, so redeeming it again throws.
            var voucher = await recharge.QueryRechargeByVoucher(new RechargeVoucherModel { PhoneNumber = number, PIN = pin }, 0);
            Assert.Equal((10m, 30m), (voucher.TopupAmount, voucher.NewBalance));
            Assert.True(HuaweiStandIn.Store.Vouchers[pin].Used);
            await Assert.ThrowsAsync<KSAException>(() => recharge.QueryRechargeByVoucher(new RechargeVoucherModel { PhoneNumber = number, PIN = pin }, 0));

            // Adjusting 115 for the cash order raises the stored balance from the 300000 left by
            // cash and voucher to 450000.
            var adjusted = await recharge.Adjustment(115, "RC" + number, number, AdjustmentBalanceType.Balance);
            Assert.Equal(300000m + 150000m, line.Balance);

            // The window spans one day on either side of now, and the query fetches up to 10 rows
            // from row 0.
            var log = await recharge.QueryRechargeLog(new RechargeLogModel
            {
                PhoneNumber = number,
                TimePeriod = new RechargeLogTimePeriod { StartTime = DateTime.UtcNow.AddDays(-1), EndTime = DateTime.UtcNow.AddDays(1) },
                PagingInfo = new RechargeLogPagingInfo { BeginRowNumber = 0, FetchRowNumber = 10 }
            });
            // Exactly two entries are expected, Cash then Voucher, so the balance adjustment adds
            // no entry of its own.
            Assert.Equal(new[] { "Cash", "Voucher" }, log.Select(l => l.RechargeType));
        }

        [Fact]
        public async Task PlanFeesAndOrderSummariesComeFromTheOneOffFees()
        {
            using var scope = _fixture.Scope();
            var services = await Billing(scope);
            var utility = services.GetUtilityHuaweiService();
            var plan = await Plan(services, PaymentType.Prepaid, 115);
            // Gives the plan a one-off price of 1000000 in the store.
            HuaweiStandIn.Store.OfferingPrices[plan.OfferingId] = 1000000;

            // The fee comes back unconverted, and an offering with no price gives 0.
            Assert.Equal(1000000m, await utility.CalculatePlanFees(plan.OfferingId));
            Assert.Equal(0m, await utility.CalculatePlanFees("none"));

            // A 20% discount on the plan price 115 is 23, shown as receipt lines of 115 and -23.
            var summary = await utility.OrderSummary(new CalOneOffFeeRequest { PhoneNumber = NewNumber(), PrimaryOfferingId = plan.OfferingId, IsMNP = true, DiscountPercentage = 20 }, ServiceLanguage.English);
            Assert.Equal(23m, summary.Discount);
            Assert.Contains(summary.ReceiptFields, f => f.Price == 115m);
            Assert.Contains(summary.ReceiptFields, f => f.Price == -23m);
            // A null request throws.
            await Assert.ThrowsAsync<KSAException>(() => utility.OrderSummary(null, ServiceLanguage.English));

            // a picked number whose tier has no number-category mapping still gets its summary
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid() });
            string picked = NewNumber();
            // Logs a pick of an Economy-tier number for the client, so the summary below treats
            // the number as picked.
            await services.GetRequiredService<IPickedMsisdnLogRepository>().Add(new PickedMsisdnLog { ClientId = client.Id, Msisdn = picked, NumberTier = NumberTiers.Economy, IsPick = true }, client.Guid);
            // Passing the client id lets the summary find the picked number, and the receipt
            // includes a Number fees line.
            var chosen = await utility.OrderSummary(new CalOneOffFeeRequest { PhoneNumber = picked, PrimaryOfferingId = plan.OfferingId }, ServiceLanguage.English, client.Id);
            Assert.Contains(chosen.ReceiptFields, f => f.Name == "Number fees");

            // a junior plan is summed up as a junior SIM
            var junior = await Plan(services, PaymentType.Postpaid, 50);
            // Marks the new plan as junior and stores the change; the cache is then compacted so
            // the summary reads it.
            junior.IsJuniorPlan = true;
            await services.GetPrimaryPlanRepository().Update(junior);
            ((MemoryCache)services.GetRequiredService<IMemoryCache>()).Compact(1.0);
            var juniorSummary = await utility.OrderSummary(new CalOneOffFeeRequest { PhoneNumber = NewNumber(), PrimaryOfferingId = junior.OfferingId, IsMNP = true }, ServiceLanguage.English, client.Id);
            // The junior plan shows the receipt line with the name exactly as written, trailing
            // space included.
            Assert.Contains(juniorSummary.ReceiptFields, f => f.Name == "Jonior SIM ");
        }
    }
}
