/*
 * Integration tests drive the line, ticket, call-screening, value-added and carousel services end
 * to end through a shared BackEndFixture. Each test opens its own DI scope and seeds rows through
 * the repositories. It also seeds customers, subscribers and SIMs into the static BSS store
 * reached through HuaweiStandIn.Store, plus the Semati and SalesApp tables where needed. It then
 * calls a service and checks both what comes back and how the store changed. All tests share the
 * store, so the helpers make random numbers and ICCIDs to keep each test's data apart. Several
 * tests empty the memory cache before the call so the service reads the rows just added.
 */
using System.Collections.Generic;
using TorroRex.Entities.API.Models.CarouselModels;
using TorroRex.Entities.API.Models.EtisalModels.CreateTT;
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Entities.API.Models.LineTermination;
using TorroRex.Entities.API.Models.LineTempSuspension;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.CallScreen;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.HuaweiModels.Common;
using TorroRex.Entities.API.Models.ValueAddedInfo;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.StandIns;
using Xunit;
using static TorroRex.Entities.API.Models.HuaweiModels.CreateSaleOrderRequest;

namespace TorroRex.Tests
{
    /// <summary>
    /// xUnit runs every test class in the "BackEnd" collection one at a time rather than in
    /// parallel. The BackEndFixture is handed to each of them. The shared static BSS store and
    /// database are therefore never written by two of these tests at once.
    /// </summary>
    [Collection("BackEnd")]
    public class HuaweiLinesAndTicketsTests
    {
        /// <summary>
        /// Supplies the DI scopes and the Configuration whose keys (FNF group id, offer ids, coin
        /// type) the assertions compare against. These values must match what the services
        /// themselves read.
        /// </summary>
        private readonly BackEndFixture _fixture;

        public HuaweiLinesAndTicketsTests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Builds a 9-digit number: "5" followed by an 8-digit value, because GetInt32's upper
        /// bound 99999999 is exclusive. For example, 12345678 gives "512345678". The random part
        /// keeps the numbers of different tests apart in the shared store.
        /// </summary>
        private static string NewNumber()
        {
            return "5" + RandomNumberGenerator.GetInt32(10000000, 99999999);
        }

        /// <summary>
        /// Adds a customer with a fresh Guid as its id number, then a subscriber tied to that
        /// customer's CustId, with an ICCID built from the number. Tests read the returned
        /// subscriber again after service calls and see the changes the services made. So the store
        /// hands back the same object it keeps.
        /// </summary>
        private static HuaweiSubscriber Seed(string number)
        {
            var customer = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = "Huda", LastName = "Saad", IdType = "1", IdNum = Guid.NewGuid().ToString("N") });
            return HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = number, CustId = customer.CustId, ICCID = "8996602" + number, PrimaryOfferingId = "1001" });
        }

        /// <summary>
        /// Puts one eSIM in the store's SIM pool, keyed by a 16-character ICCID: a 7-character
        /// prefix plus 9 random digits. The IMSI reuses the ICCID from index 9 onward, the last 7
        /// characters. For example, "8996609123456789" gives the IMSI suffix "3456789". Assigning
        /// through the indexer overwrites any entry with the same ICCID.
        /// </summary>
        internal static string StockEsim()
        {
            string iccid = "8996609" + RandomNumberGenerator.GetInt32(100000000, 999999999);
            HuaweiStandIn.Store.Sims[iccid] = new HuaweiSim { ICCID = iccid, IMSI = "42005" + iccid.Substring(9), IsEsim = true };
            return iccid;
        }

        /// <summary>
        /// Stores a junior log row in the given step and status and returns it. The caller keeps
        /// its Id to read the row back after the service has processed it.
        /// </summary>
        private static async Task<JuniorBlueLog> Junior(IServiceProvider services, string parent, string junior, BlueAccountStep step, BlueFlowStatus status)
        {
            return await services.GetJuniorBlueLogRepository().Add(new JuniorBlueLog { ParentMsisdn = parent, JuniorMsisdn = junior, Step = step, Status = status });
        }

        [Fact]
        public async Task BlueJuniorIsJoinedToItsParentAndLaterRemoved()
        {
            // The parent's number is logged with a "966" prefix while the junior's is not. The
            // service still finds both seeded subscribers, so both forms are accepted here.
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            string parentNumber = NewNumber();
            string juniorNumber = NewNumber();
            var parent = Seed(parentNumber);
            var junior = Seed(juniorNumber);
            var log = await Junior(services, "966" + parentNumber, juniorNumber, BlueAccountStep.AccountCreated, BlueFlowStatus.Processing);

            // Picks up the AccountCreated/Processing log. It must leave the row Completed/Success,
            // and the parent object must show every link the join creates. The junior goes into
            // the FNF group under the configured group id and into the paid service numbers. A
            // shared benefit is added as "junior|coinTypeId", and the junior gets the configured
            // junior offering.
            await services.GetBlueHuaweiService().SubscribeToJunior();
            var joined = await services.GetJuniorBlueLogRepository().Find(log.Id);
            Assert.Equal((BlueAccountStep.Completed, BlueFlowStatus.Success), (joined.Step, joined.Status));
            Assert.Contains(juniorNumber, parent.FnfGroups[_fixture.Configuration["Huawei:FNFGroupId"]]);
            Assert.Contains(juniorNumber, parent.PaidServiceNumbers);
            Assert.Contains(juniorNumber + "|" + _fixture.Configuration["General:GigaCoinTypeId"], parent.SharedBenefits);
            Assert.Contains(junior.Offerings, o => o.OfferingId == _fixture.Configuration["Huawei:JuniorSubOfferId"]);

            // Moves the row to CancelRequest/Pending so that UnSubscribeFromJunior takes it up.
            // Afterwards the row must read GroupCanceled/Success and every collection filled above
            // must be empty again.
            joined.Step = BlueAccountStep.CancelRequest;
            joined.Status = BlueFlowStatus.Pending;
            await services.GetJuniorBlueLogRepository().Update(joined);
            await services.GetBlueHuaweiService().UnSubscribeFromJunior();
            var removed = await services.GetJuniorBlueLogRepository().Find(log.Id);
            Assert.Equal((BlueAccountStep.GroupCanceled, BlueFlowStatus.Success), (removed.Step, removed.Status));
            Assert.Empty(parent.FnfGroups[_fixture.Configuration["Huawei:FNFGroupId"]]);
            Assert.Empty(parent.PaidServiceNumbers);
            Assert.Empty(parent.SharedBenefits);
        }

        [Fact]
        public async Task BlueJuniorStepThatFailsIsKeptForRetryOnlyWhileTheAccountIsBeingCreated()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            string parentNumber = NewNumber();
            Seed(parentNumber);
            // noParent names a parent that was never seeded; noJunior has a seeded parent but an
            // unseeded junior. The two rows show the two outcomes of a failed step.
            var noParent = await Junior(services, NewNumber(), NewNumber(), BlueAccountStep.AccountCreated, BlueFlowStatus.Processing);
            var noJunior = await Junior(services, parentNumber, NewNumber(), BlueAccountStep.AccountCreated, BlueFlowStatus.Processing);

            await services.GetBlueHuaweiService().SubscribeToJunior();
            var retried = await services.GetJuniorBlueLogRepository().Find(noParent.Id);
            // With no parent subscriber the row keeps AccountCreated/Processing, so a later run of
            // SubscribeToJunior tries it again.
            Assert.Equal((BlueAccountStep.AccountCreated, BlueFlowStatus.Processing), (retried.Step, retried.Status));
            var failed = await services.GetJuniorBlueLogRepository().Find(noJunior.Id);
            // With a parent but no junior, the row moves on to GroupCreated and is marked Failure.
            // It is no longer in the state the job retries.
            Assert.Equal((BlueAccountStep.GroupCreated, BlueFlowStatus.Failure), (failed.Step, failed.Status));

            // The same parent and junior pair was already handled by the run above, so adding the
            // FNF number again is refused with Huawei1212000101. Assert.Same compares the codes by
            // reference.
            var repeated = await Assert.ThrowsAsync<KSAException>(() => services.GetBlueHuaweiService().AddFNFNum(parentNumber, failed.JuniorMsisdn, BlueGroupOperationType.Subscription));
            Assert.Same(KSAExceptionCode.Huawei1212000101, repeated.Code);
        }

        [Fact]
        public async Task CustomerProfileChangeToleratesAnUnchangedValue()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetChangeCustomerProfileService();
            var subscriber = Seed(NewNumber());
            // The customer id is taken from the seeded subscriber. The single additional property
            // carries the e-mail value that the store keeps under "esim_email".
            var change = new CustomerInfo { CustomerId = subscriber.CustId.ToString(), additionalProperty = new SimpleProperty { Value = "huda@example.com" } };

            Assert.Equal(BaseHuaweiService.SUCCESS_CODE, (await service.ChangeCustomerInfo(change)).RspHeader.ReturnCode);
            Assert.Equal("huda@example.com", HuaweiStandIn.Store.Customers[subscriber.CustId].Properties["esim_email"]);
            // Sending the identical change a second time is not an error. The service passes on
            // the store's NO_DATA_MODIFIED return code instead of SUCCESS_CODE.
            Assert.Equal(HuaweiStandIn.NO_DATA_MODIFIED, (await service.ChangeCustomerInfo(change)).RspHeader.ReturnCode);

            // "1" is not an id that Seed produced in this test. An unknown customer is refused
            // with Huawei230015.
            change.CustomerId = "1";
            var unknown = await Assert.ThrowsAsync<KSAException>(() => service.ChangeCustomerInfo(change));
            Assert.Same(KSAExceptionCode.Huawei230015, unknown.Code);
        }

        [Fact]
        public async Task EachEsimIsPickedOnceUntilThePoolIsEmpty()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetPickEsimService();
            string stocked = StockEsim();

            var picked = new System.Collections.Generic.List<string>();
            // The loop has no exit of its own. It keeps picking base-profile eSIMs until the pool
            // is empty and the service throws NoAvlEsimNumber. Because of this the test also
            // drains eSIMs that other tests stocked.
            var empty = await Assert.ThrowsAsync<KSAException>(async () =>
            {
                while (true)
                {
                    picked.Add((await service.PickEsim(new PickESIMBody { ProfileType = (int)ProfileType.Base }, true)).PickESimResponseBody.ICCID);
                }
            });
            Assert.Equal(KSAExceptionCode.Huawei.NoAvlEsimNumber, empty.Code);
            // This overload of Assert.Single checks only that the stocked ICCID occurs exactly
            // once, so other eSIMs found in the shared pool may also be in the list. A repeat
            // would mean a SIM was handed out twice.
            Assert.Single(picked, stocked);
        }

        [Fact]
        public async Task EsimSalesOrderPassesSoldNumbersBackAndRefusesRepeatedOrders()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetPickEsimService();
            string number = NewNumber();
            string orderId = Guid.NewGuid().ToString("N");
            // The order carries a fresh external order id, a freshly stocked eSIM ICCID and a new
            // number. The first call therefore meets no sold resource and no earlier order.
            var request = new CreateSaleOrderRequest
            {
                Order = new SaleOrder { ExternalOrderId = orderId, ServiceNumber = number },
                Customer = new SaleCustomer { Name = new PersonName { FirstName = "Huda" }, Nationality = "SA", Certificate = new SaleCertificate { IdType = IdType.Id, IdNum = "1" + number } },
                OrderItem = new SaleOrderItem
                {
                    Subscriber = new SaleSubscriber
                    {
                        Information = new SubscriberInformation { ServiceNum = number, ICCID = StockEsim(), Language = "2", EsimFlag = "Y" },
                        Account = new SaleAccount { IsDefaultAcct = 1, NewAccount = new SaleNewAccount { PaymentType = PaymentType.Prepaid, Currency = "1125", Name = new PersonName { FirstName = "Huda" } } },
                        PrimaryOffering = new SalePrimaryOffering { OfferingId = new OfferingIdInfo { OfferingId = "2001" } }
                    }
                }
            };

            var created = await service.CreateSalesOrder(request);
            // A successful order creates the subscriber in the store, and the SubId returned must
            // be the one the store gave it.
            Assert.Equal(created.SubId, HuaweiStandIn.Store.FindSubscriber(number).SubId);

            // A new order id with the same number and ICCID is not thrown as an error. It comes
            // back with the RESOURCE_SOLD return code, which the service passes through.
            request.Order.ExternalOrderId = Guid.NewGuid().ToString("N");
            var sold = await service.CreateSalesOrder(request);
            Assert.Equal(BaseHuaweiService.RESOURCE_SOLD, sold.RspHeader.ReturnCode);

            // Reusing the first order id is refused with ApiFailed, even though the number is
            // already sold as well.
            request.Order.ExternalOrderId = orderId;
            var repeated = await Assert.ThrowsAsync<KSAException>(() => service.CreateSalesOrder(request));
            Assert.Equal(KSAExceptionCode.Huawei.ApiFailed, repeated.Code);
        }

        [Fact]
        public async Task SimReplacementMovesTheLineToTheNewSimAndPicksAnotherEsimWhenItsSimIsTaken()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var orders = services.GetOtoOrderRepository();
            string number = NewNumber();
            var subscriber = Seed(number);

            // The physical SIM's ICCID is derived from the number with a different prefix from
            // Seed's, so it differs from the subscriber's current ICCID.
            var physical = await orders.Add(new OtoOrder { MSISDN = number, ICCID = "8996603" + number, SimType = SimType.Physical });
            await services.GetSimReplacementService().ActivateSimReplacement(physical);
            // Activation moves the line to the order's ICCID. The seeded subscriber object shows
            // the change directly.
            Assert.Equal(physical.ICCID, subscriber.ICCID);

            // The eSIM test above can leave the pool empty. Stocking one here gives the
            // replacement a spare eSIM to fall back on.
            StockEsim();
            string taken = Seed(NewNumber()).ICCID;
            // The eSIM order asks for an ICCID that another seeded subscriber already holds.
            var esim = await orders.Add(new OtoOrder { MSISDN = number, ICCID = taken, SimType = SimType.Esim });
            await services.GetSimReplacementService().ActivateSimReplacement(esim);
            var stored = await orders.Find(esim.Id);
            // Because the requested SIM is taken, the service picks another eSIM. It writes the
            // new ICCID back onto the stored order and onto the subscriber, and the store has that
            // SIM marked as an eSIM.
            Assert.NotEqual(taken, stored.ICCID);
            Assert.Equal(stored.ICCID, subscriber.ICCID);
            Assert.True(HuaweiStandIn.Store.Sims[stored.ICCID].IsEsim);

            // A null request is refused with Huawei_SIMInfoEmpty.
            var missing = await Assert.ThrowsAsync<KSAException>(() => services.GetSimReplacementService().ChangeSubSIMReq(null));
            Assert.Same(KSAExceptionCode.Huawei_SIMInfoEmpty, missing.Code);
        }

        [Fact]
        public async Task ValueAddedInformationIsKeptAndItsCachedCopyRenewedOnChange()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRequiredService<IValueAddedService>();

            // The second argument is the acting user, 7 on create and 8 on update. GetValueAdded
            // reads the information by service type rather than by id.
            var created = await service.Create(new CreateValueAdded { ServiceType = ValueAddedType.CallWaiting, InformationEn = "Dial *43#", InformationAr = "اطلب *43#" }, 7);
            Assert.Equal("Dial *43#", (await service.GetValueAdded(ValueAddedType.CallWaiting)).InformationEn);

            await service.Update(new UpdateValueAddedRequest { Id = created.Id, ServiceType = ValueAddedType.CallWaiting, InformationEn = "Dial *43# to start", InformationAr = "اطلب *43#" }, 8);
            // The read after the update must show the new text. A copy kept from the first read is
            // renewed rather than served stale.
            Assert.Equal("Dial *43# to start", (await service.GetValueAdded(ValueAddedType.CallWaiting)).InformationEn);
            var listed = await service.GetAll(new ValueAddedParameters { ServiceType = ValueAddedType.CallWaiting });
            // Single() expects exactly one CallWaiting row. The listing and the totals both count
            // only the row created here.
            Assert.Equal(created.Id, listed.Items.Single().Id);
            Assert.Equal(1, (await service.GetValueAddedTotals(new ValueAddedParameters { ServiceType = ValueAddedType.CallWaiting })).Count);

            await service.Delete(created.Id);
            // After the delete, reading the type still returns an object, with InformationEn null
            // rather than a null result or an exception.
            Assert.Null((await service.GetValueAdded(ValueAddedType.CallWaiting)).InformationEn);
            // Once the row is gone, both Update and Delete of its id throw. Update gives
            // ValueAddedDoesNotExist.
            var missing = await Assert.ThrowsAsync<KSAException>(() => service.Update(new UpdateValueAddedRequest { Id = created.Id }, 8));
            Assert.Equal(KSAExceptionCode.ValueAdded.ValueAddedDoesNotExist, missing.Code);
            await Assert.ThrowsAsync<KSAException>(() => service.Delete(created.Id));
        }

        [Fact]
        public async Task ValueAddedInformationMovedToAnotherTypeLeavesNoCachedCopyUnderTheOldType()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRequiredService<IValueAddedService>();

            var created = await service.Create(new CreateValueAdded { ServiceType = ValueAddedType.CallForwarding, InformationEn = "Dial *21#", InformationAr = "اطلب *21#" }, 7);
            Assert.Equal("Dial *21#", (await service.GetValueAdded(ValueAddedType.CallForwarding)).InformationEn);

            // The update keeps the text but moves the row from CallForwarding to
            // MissedCallNotification.
            await service.Update(new UpdateValueAddedRequest { Id = created.Id, ServiceType = ValueAddedType.MissedCallNotification, InformationEn = "Dial *21#", InformationAr = "اطلب *21#" }, 8);
            // The old type must read empty: no copy is left under CallForwarding, and the text is
            // found only under the new type.
            Assert.Null((await service.GetValueAdded(ValueAddedType.CallForwarding)).InformationEn);
            Assert.Equal("Dial *21#", (await service.GetValueAdded(ValueAddedType.MissedCallNotification)).InformationEn);
            // Deletes the row this test created, so it does not stay under MissedCallNotification.
            await service.Delete(created.Id);
        }

        /// <summary>
        /// Registers a fresh number as the client's line before seeding its subscriber. The
        /// call-screen checks that a line belongs to the client then pass. The service, the number
        /// and the subscriber are returned together.
        /// </summary>
        private async Task<(ICallScreenService Service, string Number, HuaweiSubscriber Subscriber)> CallScreenLine(IServiceProvider services, int clientId)
        {
            string number = NewNumber();
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = clientId, PhoneNumber = number });
            return (services.GetCallScreenService(), number, Seed(number));
        }

        [Fact]
        public async Task BlockedNumberGoesThroughItsBlackListLife()
        {
            using var scope = _fixture.Scope();
            var (service, number, subscriber) = await CallScreenLine(scope.ServiceProvider, 501);
            // msisdn carries a "966" prefix while later calls use the plain number. The blocked
            // number is stored with its country code kept apart.
            var blocked = new CallScreenDetailsDto { msisdn = "966" + number, BlackList = new CallScreenBlackList { BlockedNumber = "501234567", CountryCode = "966", IsBlockedPermanently = true } };

            await service.BlockNumber(blocked);
            var entry = (await service.GetAllBlacklist(501, number)).Items.Single();
            // The BSS list for a blacklist row is keyed "Incoming_blackList_" plus the row id. Its
            // numbers hold the country code followed by the blocked number, so "966" and
            // "501234567" become "966501234567".
            var list = subscriber.CallScreenLists["Incoming_blackList_" + entry.Id];
            Assert.Equal(new[] { "966501234567" }, list.Numbers);

            // Deactivating switches off both the BSS list and the row's IsActive. list is the same
            // object as the store's entry, so its Active flag shows the change. Activating turns
            // the list back on.
            await service.DeactivateNumber(501, new BlockRequest { Msisdn = number, BlockedNumber = "501234567" });
            Assert.False(list.Active);
            Assert.False((await service.GetAllBlacklist(501, number)).Items.Single().IsActive);
            await service.ActivateNumber(501, new BlockRequest { Msisdn = number, BlockedNumber = "501234567" });
            Assert.True(list.Active);

            blocked.BlackList = new CallScreenBlackList { BlockedNumber = "501234567", CountryCode = "966", StartTime = "08:00", EndTime = "17:00" };
            // Giving the same blocked number a time window replaces the entry. Exactly one list
            // key is left, and it is keyed by the id of the rescheduled row.
            await service.ManageBlockedNumber(blocked);
            var rescheduled = (await service.GetAllBlacklist(501, number)).Items.Single();
            Assert.Equal("08:00", rescheduled.StartTime);
            Assert.Equal(new[] { "Incoming_blackList_" + rescheduled.Id }, subscriber.CallScreenLists.Keys);
            // By day, with no time: the BSS is sent the day.
            await service.ManageBlockedNumber(new CallScreenDetailsDto { msisdn = number, BlackList = new CallScreenBlackList { BlockedNumber = "501234567", CountryCode = "966", BlockedDays = new() { DayOfWeek.Friday } } });
            var byDay = (await service.GetAllBlacklist(501, number)).Items.Single();
            // Friday is sent as "5", the numeric value of DayOfWeek.Friday.
            Assert.Equal(new[] { "5" }, subscriber.CallScreenLists["Incoming_blackList_" + byDay.Id].WeekDays);

            // Unblocking removes both the BSS list and the row.
            await service.UnBlockNumber("501234567", number, 501);
            Assert.Empty(subscriber.CallScreenLists);
            Assert.Empty((await service.GetAllBlacklist(501, number)).Items);
        }

        [Fact]
        public async Task BlockingRefusesRepeatsOtherClientsLinesAndUndoesWhatTheBssRejects()
        {
            using var scope = _fixture.Scope();
            var (service, number, subscriber) = await CallScreenLine(scope.ServiceProvider, 502);
            // No country code is given, and the block combines a time window that crosses midnight
            // with a day list.
            var blocked = new CallScreenDetailsDto { msisdn = number, BlackList = new CallScreenBlackList { BlockedNumber = "0123456789", StartTime = "22:00", EndTime = "06:00", BlockedDays = new() { DayOfWeek.Friday } } };
            await service.BlockNumber(blocked);

            var repeated = await Assert.ThrowsAsync<KSAException>(() => service.BlockNumber(blocked));
            Assert.Equal(KSAExceptionCode.CallScreen.NumberAlreadyBlocked, repeated.Code);
            // Client 503 does not own this line, so even listing its blacklist is refused with
            // MsisdnDoesNotMatch.
            var otherClient = await Assert.ThrowsAsync<KSAException>(() => service.GetAllBlacklist(503, number));
            Assert.Equal(KSAExceptionCode.CallScreen.MsisdnDoesNotMatch, otherClient.Code);
            var notBlocked = await Assert.ThrowsAsync<KSAException>(() => service.UnBlockNumber("0500000000", number, 502));
            Assert.Equal(KSAExceptionCode.CallScreen.BlockedNumberNotFound, notBlocked.Code);

            string offline = NewNumber();
            // offline has no subscriber in the BSS store, so the block fails there. The check is
            // only that a KSAException is thrown, not which code.
            await Assert.ThrowsAsync<KSAException>(() => service.BlockNumber(new CallScreenDetailsDto { msisdn = offline, BlackList = new CallScreenBlackList { BlockedNumber = "0123456789", IsBlockedPermanently = true } }));
            // After the failed block no row is kept for that number, and the first line still has
            // just its one BSS list.
            Assert.Null(await scope.ServiceProvider.GetCallScreenDetailsRepository().Get(offline, "0123456789"));
            Assert.Single(subscriber.CallScreenLists);
        }

        [Fact]
        public async Task ScreeningAndCountryBlockingAreSupplementaryOfferings()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var (service, number, subscriber) = await CallScreenLine(services, 504);
            // Number screening uses the offering id from configuration. The country offering gets
            // a random "73"-prefixed id so that it does not clash with ids other tests add.
            string numberScreening = _fixture.Configuration["Huawei:CallScreenNumberOfferId"];
            string countryOffer = "73" + RandomNumberGenerator.GetInt32(100000, 999999);
            await services.GetSecondaryPlanRepository().Add(new SecondaryPlan { OfferingId = numberScreening, OfferingName = "Call screening", Price = 5 });
            await services.GetSecondaryPlanRepository().Add(new SecondaryPlan { OfferingId = countryOffer, OfferingName = "Block Egypt", Price = 3 });
            // The country row links a country code and its names in both languages to that
            // offering. GetCountries and GetBlockedCountries read names from this row.
            await services.GetCallScreenRepository().Add(new CallScreen { CountryCode = "20", OfferingId = countryOffer, NameEN = "Egypt", NameAR = "مصر" });

            await service.SubscribeScreening(504, ScreeningType.Number, number);
            // The status items are turned into a dictionary keyed by screening type. Duplicate
            // types would throw here, so each type may appear only once.
            var status = (await service.GetBlockingStatus(504, ServiceLanguage.English, number)).Items.ToDictionary(o => o.Type, o => o.IsSubscribed);
            Assert.True(status[ScreeningType.Number]);
            Assert.False(status[ScreeningType.Country]);

            // The Arabic listing must return the Arabic name for the seeded country offering.
            Assert.Contains((await service.GetCountries(ServiceLanguage.Arabic)).Items, c => c.OfferingId == countryOffer && c.Name == "مصر");
            await service.BlockCountry(504, countryOffer, number);
            Assert.Equal("Egypt", (await service.GetBlockedCountries(504, number, ServiceLanguage.English)).Items.Single().Name);
            // An offering with no country row is refused with CountryNotFound.
            var unknown = await Assert.ThrowsAsync<KSAException>(() => service.BlockCountry(504, "1", number));
            Assert.Equal(KSAExceptionCode.CallScreen.CountryNotFound, unknown.Code);

            await service.UnBlockCountry(504, countryOffer, number);
            await service.UnSubscribeScreening(504, ScreeningType.Number, number);
            Assert.Empty((await service.GetBlockedCountries(504, number, ServiceLanguage.English)).Items);
            // After unblocking and unsubscribing, neither supplementary offering may remain on the
            // subscriber.
            Assert.DoesNotContain(subscriber.Offerings, o => o.OfferingId == numberScreening || o.OfferingId == countryOffer);
        }
    

        [Fact]
        public async Task TroubleTicketIsOpenedForTheClientsLineAndListedWithItsTitle()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            string number = NewNumber();
            Seed(number);
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), PhoneNumber = number, FirstName = "Huda", LastName = "Saad" });
            // The ticket service finds the client's line through this ClientMsisdn row. A client
            // without one is refused at the end of the test.
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = number });
            var tickets = services.GetTroubleTicketsHuaweiService();

            var created = await tickets.CreateTroubleTicket(new Entities.API.Models.HuaweiModels.CreateTroubleTicketRequest { Title = "No signal", Description = "Since the morning" }, ServiceLanguage.English, client.Id);
            Assert.False(string.IsNullOrEmpty(created.SerialNumber));
            // The '&' in the title and the '<' in the description must survive the round trip
            // unchanged, as the title check in the listing shows.
            var billing = await tickets.CreateTroubleTicket(new Entities.API.Models.HuaweiModels.CreateTroubleTicketRequest { Title = "Bills & payments", Description = "Speed < 1 Mbps" }, ServiceLanguage.English, client.Id);
            // The listing window runs from a day before now to a day after, so both tickets made a
            // moment ago fall inside it.
            var listed = await tickets.QueryTroubleTicketList(new Entities.API.Models.HuaweiModels.QueryTroubleTicketListRequest { BeginAcceptDate = DateTime.UtcNow.AddDays(-1), EndAcceptDate = DateTime.UtcNow.AddDays(1), PageSize = 10, BeginPage = 1 }, ServiceLanguage.English, client.Id);
            Assert.Contains(listed.TicketDetails, t => t.SerialNumber == created.SerialNumber && t.Title == "No signal");
            Assert.Contains(listed.TicketDetails, t => t.SerialNumber == billing.SerialNumber && t.Title == "Bills & payments");

            var noLine = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid() });
            // A client with no registered line is refused with Msisdn_20006.
            Assert.Equal(KSAExceptionCode.Client.Msisdn_20006, (await Assert.ThrowsAsync<KSAException>(() => tickets.CreateTroubleTicket(new Entities.API.Models.HuaweiModels.CreateTroubleTicketRequest { Title = "x" }, ServiceLanguage.English, noLine.Id))).Code);
        }
    

        [Fact]
        public async Task LineIsSuspendedAtTheBssAndItsStatusFollows()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            string number = NewNumber();
            // The subscriber gets a primary offering whose id is unique to this number. The
            // PrimaryPlan row below marks that offering as Postpaid.
            Seed(number).Offerings.Add(new HuaweiOffering { OfferingId = "S" + number, Primary = true, PurchaseSeq = 1 });
            await services.GetPrimaryPlanRepository().Add(new PrimaryPlan { OfferingId = "S" + number, PaymentType = PaymentType.Postpaid });
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), PhoneNumber = number });
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = number });
            // Makes sure the point conversion factor setting exists with the value "10000" before
            // the suspension service runs.
            await PlansTests.EnsureSetting(services, SettingsType.Huawei_Sar_To_Huawei_Point_Conversion_Factor, "10000");
            ((MemoryCache)services.GetRequiredService<IMemoryCache>()).Compact(1.0);
            var suspension = services.GetRequiredService<ILineTempSuspensionService>();
            Assert.True((await suspension.GetStatus("966" + number)).IsActive);

            await suspension.TempSuspenAndResumeLine(client.Id, new LineTempSuspensionRequest { PhoneNumber = "966" + number, OperateType = LineOperateType.Deactivate });
            // The suspension is requested with the "966" prefix and read back without it, and both
            // forms find the same line.
            var status = await suspension.GetStatus(number);
            Assert.False(status.IsActive);
            // A fresh suspension counts one day, so the total fee equals one day's fee.
            Assert.Equal((1, status.FeesPerDay), (status.Days, status.TotalFees));

            var other = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid() });
            // A client that does not own the number is refused with MobileNumberDoesNotMatch.
            // Suspending an already suspended line again is refused with
            // LineIsAlreadyCompletlySuspended.
            Assert.Equal(KSAExceptionCode.Client.MobileNumberDoesNotMatch, (await Assert.ThrowsAsync<KSAException>(() => suspension.TempSuspenAndResumeLine(other.Id, new LineTempSuspensionRequest { PhoneNumber = number, OperateType = LineOperateType.Deactivate }))).Code);
            Assert.Equal(KSAExceptionCode.LineTempSuspension.LineIsAlreadyCompletlySuspended, (await Assert.ThrowsAsync<KSAException>(() => suspension.TempSuspenAndResumeLine(client.Id, new LineTempSuspensionRequest { PhoneNumber = number, OperateType = LineOperateType.Deactivate }))).Code);
        }
    

        [Fact]
        public async Task ConsumerLineIsTerminatedAtTheBssAndMarkedCanceled()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            string number = NewNumber();
            Seed(number).Offerings.Add(new HuaweiOffering { OfferingId = "T" + number, Primary = true, PurchaseSeq = 1 });
            await services.GetPrimaryPlanRepository().Add(new PrimaryPlan { OfferingId = "T" + number, PaymentType = PaymentType.Prepaid });
            // The nationality row's SematiNationalityId and the Semati person's NationalityCode
            // are set to the same value, so the two records match.
            var nationality = await services.GetNationalityRepository().Add(new Nationality { NameEN = "Jordanian", SematiNationalityId = 106 });
            var personId = "1" + RandomNumberGenerator.GetInt32(100000000, 999999999);
            SematiStandIn.Persons[personId] = new SematiStandIn.Person { NationalityCode = 106, First = "هدى", TrFirst = "Huda" };
            // The Semati line is keyed by the prefixed number and points to the person whose id
            // the client row holds as NationalityId.
            SematiStandIn.Lines["966" + number] = new SematiStandIn.Line { PersonId = personId, SubscriptionType = 1 };
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), PhoneNumber = number, Nationality = nationality.Id, NationalityId = personId, NationalityType = 1 });
            var line = await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = number });
            ((MemoryCache)services.GetRequiredService<IMemoryCache>()).Compact(1.0);

            await services.GetRequiredService<ILineTerminationService>().CancelNumber(client.Id, new LineTerminationRequest { PhoneNumber = number }, ServiceLanguage.English);
            // Termination marks the client's line Canceled, removes the subscriber from the BSS
            // store and removes the line from Semati.
            Assert.Equal(SubscriberStatus.Canceled, (await services.GetClientMsisdnRepository().Find(line.Id)).SubscriberStatus);
            Assert.Null(HuaweiStandIn.Store.FindSubscriber(number));
            Assert.False(SematiStandIn.Lines.ContainsKey("966" + number));
        }

        [Fact]
        public async Task BusinessESimOfTheClientIsTerminatedAtTheBssAndItsSimTakenOffSemati()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            // The number starts with "8" instead of NewNumber's "5". Its first ICCID is built the
            // same way as the physical SIM's in the SIM replacement test.
            string number = "8" + RandomNumberGenerator.GetInt32(10000000, 99999999), iccid = "8996603" + number;
            Seed(number).Offerings.Add(new HuaweiOffering { OfferingId = "B" + number, Primary = true, PurchaseSeq = 1 });
            await services.GetPrimaryPlanRepository().Add(new PrimaryPlan { OfferingId = "B" + number, PaymentType = PaymentType.Prepaid });
            var nationality = await services.GetNationalityRepository().Add(new Nationality { NameEN = "Jordanian", SematiNationalityId = 106 });
            var personId = "1" + RandomNumberGenerator.GetInt32(100000000, 999999999);
            SematiStandIn.Persons[personId] = new SematiStandIn.Person { NationalityCode = 106, First = "هدى", TrFirst = "Huda" };
            // The Semati line holds two ICCIDs. The SalesApp record marks only the first one as
            // this number's eSIM.
            SematiStandIn.Lines["966" + number] = new SematiStandIn.Line { PersonId = personId, SubscriptionType = 1, Iccids = { iccid, "8996604" + number } };
            SalesAppStandIn.Sims[number] = new SalesAppStandIn.Sim { MSISDN = number, ICCID = iccid, IsESIM = true };
            // The client's own phone number is a different fresh number. The line is tied to the
            // client only through ClientMsisdn.
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), PhoneNumber = NewNumber(), Nationality = nationality.Id, NationalityId = personId, NationalityType = 1 });
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = number });
            ((MemoryCache)services.GetRequiredService<IMemoryCache>()).Compact(1.0);

            await services.GetRequiredService<ILineTerminationService>().CancelNumber(client.Id, new LineTerminationRequest { PhoneNumber = number }, ServiceLanguage.English);
            Assert.Null(HuaweiStandIn.Store.FindSubscriber(number));
            // The Semati line is kept, and only the eSIM's ICCID is taken off it. The second ICCID
            // stays.
            Assert.Equal(new[] { "8996604" + number }, SematiStandIn.Lines["966" + number].Iccids);
        }
    

        [Fact]
        public async Task EtisalTicketIsOpenedOnceWhileItIsOpenAndReadBack()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            string number = NewNumber();
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), PhoneNumber = number, FirstName = "Huda", LastName = "Saad" });
            var tickets = services.GetRequiredService<IEtisalTroubleTicketsHuaweiService>();
            var request = new CreateEtisalTroubleTicketRequest { ContactNumber = "966" + number, RequestType = "Complaint", LineType = "Prepaid", MainRequest = "Network", SubRequest1 = "Coverage", SubRequest2 = "Indoor", Title = "Weak signal", Description = "At home" };

            var created = await tickets.CreateTroubleTicket(request, ServiceLanguage.English, client.Id, SessionTokenType.Android);
            Assert.False(string.IsNullOrEmpty(created.TicketID));
            // While the first ticket is still open, a second identical request is refused with
            // Etisal530001.
            Assert.Equal(KSAExceptionCode.Etisal530001, (await Assert.ThrowsAsync<KSAException>(() => tickets.CreateTroubleTicket(request, ServiceLanguage.English, client.Id, SessionTokenType.Android))).Code);
            // The details query takes the numeric part after the "RBM" prefix, so a ticket id of
            // "RBM12345" would be read as 12345.
            var read = await tickets.QueryTroubleTicketDetails(long.Parse(created.TicketID.Substring("RBM".Length)), ServiceLanguage.English, client.Id);
            Assert.Equal("Weak signal", read.Title);

            request.ContactNumber = "12345";
            // A contact number that is not a full line number is refused with Etisal530005.
            Assert.Equal(KSAExceptionCode.Etisal530005, (await Assert.ThrowsAsync<KSAException>(() => tickets.CreateTroubleTicket(request, ServiceLanguage.English, client.Id, SessionTokenType.Android))).Code);

            // Each kind of promotional call is filed under a call type of its own.
            var adsCalls = await tickets.Get330330ReportRequests("FraudAdsCall", ServiceLanguage.English);
            // The count of distinct keys equals the count of items only when no key is repeated.
            Assert.Equal(adsCalls.Count, adsCalls.Select(r => r.Key).Distinct().Count());
        }
    

        [Fact]
        public async Task CarouselTakesItsImagesAndShowsWhileActive()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var english = await services.GetAttachmentRepository().Add(new Attachment { Guid = Guid.NewGuid(), FileName = "en.png", FileUrl = "https://cdn.example.com/en.png", FileLanguage = ServiceLanguage.English });
            var arabic = await services.GetAttachmentRepository().Add(new Attachment { Guid = Guid.NewGuid(), FileName = "ar.png", FileUrl = "https://cdn.example.com/ar.png", FileLanguage = ServiceLanguage.Arabic });
            var carousel = services.GetCarouselEntityService();
            var slide = new CarouselEntityEdit { TitleEn = "Summer", TitleAr = "الصيف", IsActive = true, EnglishImageId = english.Id, ArabicImageId = arabic.Id };

            // The adding user is 1. Adding the slide also links the English attachment to the new
            // carousel entity through CarouselEntityId.
            var added = (await carousel.AddCarousel(new AddCarouselRequestDTO { Type = CarouselType.Benefits_Banners, Carousel = new List<CarouselEntityEdit> { slide } }, 1)).Items.Single();
            Assert.Equal(added.Id, (await services.GetAttachmentRepository().Get(english.Id)).CarouselEntityId);
            ((MemoryCache)services.GetRequiredService<IMemoryCache>()).Compact(1.0);
            // An Arabic request must return the Arabic title and the Arabic image's URL for the
            // slide.
            var shown = (await carousel.GetActive(CarouselType.Benefits_Banners, ServiceLanguage.Arabic)).Items.Single(c => c.Id == added.Id);
            Assert.Equal(("الصيف", "https://cdn.example.com/ar.png"), (shown.Title, shown.ImageUrl));
            // An update keeps who added the slide and when.
            var stored = await services.GetCarouselEntityRepository().Get(added.Id);
            await carousel.Update(new CarouselEntityEdit { Id = added.Id, Type = CarouselType.Benefits_Banners, TitleEn = "Winter", TitleAr = "الشتاء", IsActive = true, EnglishImageId = english.Id, ArabicImageId = arabic.Id }, 2);
            var updated = await services.GetCarouselEntityRepository().Get(added.Id);
            // The title changes and ModifiedBy becomes 2, while AddedBy stays 1 and AddedDate is
            // unchanged.
            Assert.Equal(("Winter", 1, stored.AddedDate, 2), (updated.TitleEn, updated.AddedBy, updated.AddedDate, updated.ModifiedBy));

            // The same slide is reused with its Arabic image id set to 0. Adding it is refused
            // with InvalidImageId.
            slide.ArabicImageId = 0;
            Assert.Equal(KSAExceptionCode.CarouselEntity.InvalidImageId, (await Assert.ThrowsAsync<KSAException>(() => carousel.AddCarousel(new AddCarouselRequestDTO { Type = CarouselType.Benefits_Banners, Carousel = new List<CarouselEntityEdit> { slide } }, 1))).Code);
        }
    }
}
