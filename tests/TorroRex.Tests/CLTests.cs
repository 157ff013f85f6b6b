using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.AddressModels;
using TorroRex.Entities.API.Models.ClientDeviceDetailsModels;
using TorroRex.Entities.API.Models.SecondaryLineModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Services.Contracts;
using TorroRex.StandIns;
using Xunit;

namespace TorroRex.Tests
{
    [Collection("BackEnd")]
    public class CLTests
    {
        private readonly BackEndFixture _fixture;

        public CLTests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        private static int NewClientId()
        {
            return RandomNumberGenerator.GetInt32(100000, int.MaxValue);
        }

        private static string NewNumber(string prefix = "5")
        {
            return prefix + RandomNumberGenerator.GetInt32(0, int.MaxValue).ToString().PadLeft(9, '0').Substring(0, 9 - prefix.Length);
        }

        private static CreateClientAddressRequest Address(string name, bool isDefault = false, string line1 = "King Fahd Road 12")
        {
            return new CreateClientAddressRequest { Name = name, AddressType = "Home", City = "Riyadh", Province = "Riyadh", AddressLine1 = line1, ZipCode = "12271", IsDefault = isDefault };
        }

        [Fact]
        public async Task ClientAddresses_AreKeptPerClientWithOneShippingAddress()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRequiredService<IClientAddressService>();
            var clientId = NewClientId();

            var home = await service.Create(clientId, Address(" Home ", isDefault: true));
            var work = await service.Create(clientId, Address("Work", isDefault: true));

            Assert.Equal("Home", home.Name);
            Assert.Equal(work.Id, (await service.GetShippingAddress(clientId)).Id);
            Assert.False((await service.Get(clientId, home.Id)).IsDefault);

            await service.Update(clientId, new UpdateClientAddressRequest { Id = home.Id, Name = "Home", City = "Jeddah", Province = "Makkah", AddressLine1 = "Tahlia Street 3", IsDefault = true });
            Assert.Equal("Jeddah", (await service.GetShippingAddress(clientId)).City);

            await service.Delete(clientId, work.Id);
            Assert.Equal(new[] { home.Id }, (await service.GetAll(clientId)).Select(a => a.Id));
            Assert.Empty(await service.GetAll(NewClientId()));
        }

        [Fact]
        public async Task ClientAddresses_RefuseDuplicatesBadInputAndOtherClients()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRequiredService<IClientAddressService>();
            var clientId = NewClientId();
            var home = await service.Create(clientId, Address("Home"));

            var duplicate = await Assert.ThrowsAsync<KSAException>(() => service.Create(clientId, Address("Home")));
            Assert.Equal(KSAExceptionCode.ClientAddress_DuplicatedName, duplicate.Code);
            var work = await service.Create(clientId, Address("Work"));
            var renamed = await Assert.ThrowsAsync<KSAException>(() => service.Update(clientId, new UpdateClientAddressRequest { Id = work.Id, Name = "Home", City = "Riyadh", Province = "Riyadh", AddressLine1 = "Olaya 1" }));
            Assert.Equal(KSAExceptionCode.ClientAddress_DuplicatedName, renamed.Code);
            var badLine = await Assert.ThrowsAsync<KSAException>(() => service.Create(clientId, Address("Farm", line1: "<script>")));
            Assert.Equal(KSAExceptionCode.ClientAddress_InvalidAddressLine1, badLine.Code);
            var stranger = await Assert.ThrowsAsync<KSAException>(() => service.Get(NewClientId(), home.Id));
            Assert.Equal(KSAExceptionCode.ClientAddress_AddressIDNotFound, stranger.Code);
            var noShipping = await Assert.ThrowsAsync<KSAException>(() => service.GetShippingAddress(clientId));
            Assert.Equal(KSAExceptionCode.ClientAddress_AddressIDNotFound, noShipping.Code);
            var noClient = await Assert.ThrowsAsync<KSAException>(() => service.GetAll(null));
            Assert.Equal(KSAExceptionCode.Client_NotFound, noClient.Code);
        }

        [Fact]
        public async Task DeviceDetails_AreAddedUpdatedOnNewVersionAndDeletedByToken()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRequiredService<IClientDeviceDetailsService>();
            var clientId = NewClientId();
            var token = Guid.NewGuid().ToString("N");
            var request = new ClientDeviceDetailsRequest { ClientId = clientId, Token = token, DeviceType = DeviceType.Android, CurrentVersion = "1.0" };

            var added = await service.Create(request);
            Assert.Equal(added.Id, (await service.Create(request)).Id);
            request.CurrentVersion = "1.1";
            Assert.Equal(added.Id, (await service.Create(request)).Id);
            Assert.Equal("1.1", (await service.GetByClientId(clientId)).Items.Single().CurrentVersion);
            Assert.Null(await service.Create(new ClientDeviceDetailsRequest { ClientId = clientId, Token = "None" }));

            Assert.True(await service.DeleteByToken(token));
            Assert.False(await service.DeleteByToken(Guid.NewGuid().ToString("N")));
            Assert.Empty((await service.GetByClientId(clientId)).Items);
        }

        [Fact]
        public async Task ClientInterests_AreShownSelectedAndReplaced()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRequiredService<IClientInterestService>();
            var interests = scope.ServiceProvider.GetRequiredService<IInterestRepository>();
            var football = await interests.Add(new Interest { NameEN = "Football " + Guid.NewGuid(), NameAR = "كرة القدم", ImageEN = "en.png", ImageAR = "ar.png" }, 1);
            var music = await interests.Add(new Interest { NameEN = "Music " + Guid.NewGuid(), NameAR = "موسيقى" }, 1);
            var clientId = NewClientId();

            var shown = await service.GetClientInterests(clientId, ServiceLanguage.Arabic);
            Assert.Equal("كرة القدم", shown.Interests.Single(i => i.Id == football.Id).Name);
            Assert.DoesNotContain(shown.Interests, i => i.IsSelected);

            shown.Interests.Single(i => i.Id == football.Id).IsSelected = true;
            await service.UpdateClientInterests(clientId, shown);
            shown = await service.GetClientInterests(clientId, ServiceLanguage.English);
            Assert.Equal(new[] { football.Id }, shown.Interests.Where(i => i.IsSelected).Select(i => i.Id));

            shown.Interests.Single(i => i.Id == football.Id).IsSelected = false;
            shown.Interests.Single(i => i.Id == music.Id).IsSelected = true;
            await service.UpdateClientInterests(clientId, shown);
            Assert.Equal(new[] { music.Id }, (await service.GetClientInterests(clientId, ServiceLanguage.English)).Interests.Where(i => i.IsSelected).Select(i => i.Id));
        }

        private static async Task<ClientMsisdn> Line(IServiceProvider services, string number, bool inBss = true)
        {
            if (inBss)
            {
                var customer = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = "Nora", LastName = "Ali", IdType = "1", IdNum = Guid.NewGuid().ToString("N") });
                HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = number, CustId = customer.CustId, ICCID = "8996601" + number });
            }
            return await services.GetRequiredService<IClientMsisdnRepository>().Add(new ClientMsisdn { ClientId = NewClientId(), PhoneNumber = number });
        }

        [Fact]
        public async Task SecondaryLines_AreAddedListedMadeDefaultAndDeleted()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRequiredService<ISecondaryLineService>();
            var primary = await Line(scope.ServiceProvider, NewNumber("5970"));
            var secondary = await Line(scope.ServiceProvider, NewNumber());

            var added = await service.AddSecondaryLine(primary.ClientId, null, new SecondaryLineRequest { MSISDN = "966" + secondary.PhoneNumber, NickName = "Mum" });
            Assert.Equal(secondary.PhoneNumber, added.MSISDN);

            var lines = await service.GetMySecondaryLines(primary.ClientId, null);
            Assert.Equal(new[] { primary.PhoneNumber, secondary.PhoneNumber }, lines.Select(l => l.MSISDN));
            Assert.True(lines[0].IsPrimary && lines[0].IsDefault);

            await service.SetSecondaryLineAsDefault(primary.ClientId, added.Id);
            lines = await service.GetMySecondaryLines(primary.ClientId, null);
            Assert.False(lines[0].IsDefault);
            Assert.True(lines[1].IsDefault);
            Assert.Equal(primary.PhoneNumber, (await service.GetMyPrimaryLines(secondary.ClientId)).Single().MSISDN);
            Assert.Equal(added.Id, (await service.GetByMsisdn(primary.ClientId, secondary.PhoneNumber)).Id);

            var notOwner = await Assert.ThrowsAsync<KSAException>(() => service.DeleteSecondaryLine(secondary.ClientId, null, added.Id));
            Assert.Equal(KSAExceptionCode.SecondaryLine.SecondaryLineNotFound, notOwner.Code);
            await service.DeleteSecondaryLine(primary.ClientId, null, added.Id);
            Assert.Single(await service.GetMySecondaryLines(primary.ClientId, null));
            Assert.Empty(await service.GetMyPrimaryLines(secondary.ClientId));
        }

        [Fact]
        public async Task SecondaryLines_AreValidatedBeforeTheyAreAdded()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRequiredService<ISecondaryLineService>();
            var primary = await Line(scope.ServiceProvider, NewNumber("5970"));
            var prepaid = await Line(scope.ServiceProvider, NewNumber("5500"));
            var secondary = await Line(scope.ServiceProvider, NewNumber());
            var outsideBss = NewNumber();
            await service.AddSecondaryLine(primary.ClientId, null, new SecondaryLineRequest { MSISDN = secondary.PhoneNumber });

            async Task Refused(Enum code, int primaryClientId, string msisdn)
            {
                var ex = await Assert.ThrowsAsync<KSAException>(() => service.ValidateSecondaryLine(primaryClientId, new BaseSecondaryLineRequest { MSISDN = msisdn }));
                Assert.Equal(code, ex.Code);
            }

            await Refused(KSAExceptionCode.SecondaryLine.SecondaryLineDuplicate, primary.ClientId, "+966" + secondary.PhoneNumber);
            await Refused(KSAExceptionCode.SecondaryLine.SecondaryLineSameAsPrimaryMSISDN, primary.ClientId, primary.PhoneNumber);
            await Refused(KSAExceptionCode.SecondaryLine.SecondaryLineInvalidLine, prepaid.ClientId, secondary.PhoneNumber);
            await Refused(KSAExceptionCode.SecondaryLine.SecondaryLineNotActive, primary.ClientId, outsideBss);
            var unknown = await Assert.ThrowsAsync<KSAException>(() => service.AddSecondaryLine(NewClientId(), null, new SecondaryLineRequest { MSISDN = outsideBss }));
            Assert.Equal(KSAExceptionCode.Client.ClientNotFound, unknown.Code);
            var noSession = await Assert.ThrowsAsync<KSAException>(() => service.GetMySecondaryLines(null, null));
            Assert.Equal(KSAExceptionCode.General.Unauthenticated, noSession.Code);
        }

        [Fact]
        public async Task PickedNumber_IsValidOnlyForTheClientAndTierThatPickedIt()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRequiredService<IPickedNumberValidatorService>();
            var clientId = NewClientId();
            var guid = Guid.NewGuid();
            var number = NewNumber();
            await scope.ServiceProvider.GetRequiredService<IPickedMsisdnLogRepository>().Add(new PickedMsisdnLog { ClientId = clientId, Msisdn = number, NumberTier = NumberTiers.Platinum, IsPick = true }, guid);

            await service.Validate(number, clientId, guid, NumberTiers.Platinum);

            foreach (var attempt in new Func<Task>[]
            {
                () => service.Validate(number, clientId, guid, NumberTiers.Free),
                () => service.Validate(number, clientId, Guid.NewGuid(), NumberTiers.Platinum),
                () => service.Validate(number, NewClientId(), guid, NumberTiers.Platinum)
            })
            {
                var ex = await Assert.ThrowsAsync<KSAException>(attempt);
                Assert.Equal(KSAExceptionCode.Order__MSISDN_Has_Not_Been_Verified, ex.Code);
            }
        }

        [Fact]
        public async Task SimCard_IsFoundOnlyWithItsNumber()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRequiredService<ISimCardService>();
            var number = NewNumber();
            await scope.ServiceProvider.GetRequiredService<ISimCardRepository>().Add(new SimCard { ICCID = "8996601" + number, MSISDN = number });

            Assert.True((await service.IsExistSimCardInfo(new SimCardInfoModel { ICCID = "8996601" + number, MSISDN = number })).IsExist);
            var ex = await Assert.ThrowsAsync<KSAException>(() => service.IsExistSimCardInfo(new SimCardInfoModel { ICCID = "8996601" + number, MSISDN = NewNumber() }));
            Assert.Equal(KSAExceptionCode.SimCardInfo, ex.Code);
        }

        [Fact]
        public async Task ClientQueries_GiveTheProfileGridAndPurchasedSims()
        {
            using var scope = _fixture.Scope();
            var clients = scope.ServiceProvider.GetRequiredService<IClientRepository>();
            var marker = Guid.NewGuid().ToString("N");
            var client = await clients.Add(new Client { FirstName = "Huda", Email = marker + "@example.com", CommunicationEmail = "c" + marker + "@example.com", NationalityId = marker.Substring(0, 10), Nationality = 3, Status = ClientStatus.Active, Guid = Guid.NewGuid() });
            await clients.Add(new Client { FirstName = "Other", Email = "o" + marker + "@example.com", NationalityId = marker.Substring(0, 10), Status = ClientStatus.Registered });
            var line = await scope.ServiceProvider.GetRequiredService<IClientMsisdnRepository>().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = NewNumber(), SimType = SimType.Esim });
            await scope.ServiceProvider.GetRequiredService<IClientMsisdnRepository>().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = NewNumber() });

            var profile = await clients.GetClientProfileInfo(client.Id);
            Assert.Equal(line.PhoneNumber, profile.RdbPhoneNumber);
            Assert.Equal(SimType.Esim, profile.ClientMsisdnSimType);
            Assert.Equal(3, profile.Nationality);
            Assert.Equal(line.PhoneNumber, (await clients.GetClientInfo(client.Id)).ActivePhoneNumber);
            Assert.Equal(client.Id, (await clients.GetByEmail("c" + marker + "@example.com", true)).Id);
            Assert.Null(await clients.GetByEmail("c" + marker + "@example.com", false));
            Assert.Equal(new[] { client.Id }, (await clients.ActiveAccountsByNationalId(marker.Substring(0, 10))).Select(c => c.Id));

            var parameters = new ClientParameters { Search = marker, Status = ClientStatus.Active, PerPage = 10 };
            Assert.Equal(new[] { client.Id }, (await clients.GetGridView(parameters)).Select(c => c.Id));
            var service = scope.ServiceProvider.GetRequiredService<TorroRex.Services.Services.Contracts.IClientService>();
            var totals = await service.GetTotalsWithData(parameters);
            Assert.Equal(1, totals.Count);
            Assert.Equal("Huda", totals.Data.Single().FirstName);
            Assert.Equal(2, (await service.GetAllClientMsisdns(client.Id)).Count());
        }

        [Fact]
        public async Task PurchasedSims_JoinEachOrderWithItsExtraSims()
        {
            using var scope = _fixture.Scope();
            var orders = scope.ServiceProvider.GetRequiredService<IOtoOrderRepository>();
            var extraSims = scope.ServiceProvider.GetRequiredService<IExtraSimOtoOrderRepository>();
            var clientId = NewClientId();
            var paid = await orders.Add(new OtoOrder { ClientId = clientId, MSISDN = NewNumber(), BoughtItemName = "SIM", Type = OrderType.NewSim, PaymentStatus = DeliveryPaymentStatus.Paid });
            await orders.Add(new OtoOrder { ClientId = clientId, MSISDN = NewNumber(), BoughtItemName = "SIM", Type = OrderType.NewSim });
            var failed = await extraSims.Add(new ExtraSimOtoOrder { OtoOrderId = paid.Id, Msisdn = NewNumber(), SimType = SimType.Esim, ActivationStatus = SimActivationStatus.Failed, AddedDate = DateTime.UtcNow });
            await extraSims.Add(new ExtraSimOtoOrder { OtoOrderId = paid.Id, Msisdn = NewNumber(), ActivationStatus = SimActivationStatus.Activated, AddedDate = DateTime.UtcNow });

            Assert.Equal(3, (await orders.GetClientPurchasedSims(clientId, false)).Count());
            var paidSims = (await orders.GetClientPurchasedSims(clientId, true)).ToList();
            Assert.Equal(2, paidSims.Count);
            Assert.All(paidSims, s => Assert.Equal(paid.Id, s.OrderId));
            Assert.Equal(failed.Id, (await orders.GetClientsLatestInactiveExtraSimOrder(clientId)).ExtraSimId);
            Assert.Contains(await extraSims.GetFailedExtraSims(1), e => e.Id == failed.Id);
            Assert.Equal(new[] { paid.Id }, (await orders.GetExtraSimOrders(clientId)).Select(o => o.Id));
        }
    }
}
