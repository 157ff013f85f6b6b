/*
 * Tests the client-facing services for addresses, devices, interests, secondary lines, picked
 * numbers, SIM cards, profiles, nationality, passwords and extra SIMs. Each test resolves its
 * services from a fresh scope of the shared fixture and checks the results or the KSAException
 * codes they throw. Every test builds its own data from random client ids, random nine-digit
 * numbers or GUID-suffixed names, so rows left in the same database by other tests don't match its
 * queries. Tests that need a live line first add a customer and a subscriber to the static BSS
 * store through Line or BssLine, then store the matching database rows, so both sides agree. The
 * People and Sims tables used for lookups are filled the same way before the call under test.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.AddressModels;
using TorroRex.Entities.API.Models.Auth;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.ClientDeviceDetailsModels;
using TorroRex.Entities.API.Models.EsimInformation;
using TorroRex.Entities.API.Models.InterestModels;
using TorroRex.Entities.API.Models.NationalityModels;
using TorroRex.Entities.API.Models.Portability;
using TorroRex.Entities.API.Models.SecondaryLineModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.StandIns;
using Xunit;

namespace TorroRex.Tests
{
    /// <summary>
    /// xUnit doesn't run tests of the same named collection in parallel with each other, and it can
    /// pass them that collection's fixture through the constructor, as it does with BackEndFixture
    /// here.
    /// </summary>
    [Collection("BackEnd")]
    public class ClientsAndLinesTests
    {
        /// <summary>
        /// Shared by every test in the collection; each test opens its own service scope from it
        /// with Scope() and disposes that scope through its using declaration.
        /// </summary>
        private readonly BackEndFixture _fixture;

        public ClientsAndLinesTests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Returns a random id in [100000, int.MaxValue), with the upper bound exclusive. It serves
        /// both as the key for a client that has no Client row and as an id that should match
        /// nothing, as the stranger and empty-list checks below need.
        /// </summary>
        private static int NewClientId()
        {
            return RandomNumberGenerator.GetInt32(100000, int.MaxValue);
        }

        /// <summary>
        /// Builds a nine-character number that starts with the prefix. Trace with the default "5"
        /// and a draw of 42: "42" is padded to "000000042", its first 8 characters "00000004" are
        /// kept, and the result is "500000004". A draw of 10 digits isn't padded but is still cut
        /// to 9 - prefix.Length characters, so the length is always 9. A prefix longer than 9
        /// characters would give a negative length and throw.
        /// </summary>
        private static string NewNumber(string prefix = "5")
        {
            return prefix + RandomNumberGenerator.GetInt32(0, int.MaxValue).ToString().PadLeft(9, '0').Substring(0, 9 - prefix.Length);
        }

        /// <summary>
        /// Builds an address request that differs only in name, default flag and first line; every
        /// other field is fixed, so each test varies only what it checks.
        /// </summary>
        private static CreateClientAddressRequest Address(string name, bool isDefault = false, string line1 = "King Fahd Road 12")
        {
            return new CreateClientAddressRequest { Name = name, AddressType = "Home", City = "Riyadh", Province = "Riyadh", AddressLine1 = line1, ZipCode = "12271", IsDefault = isDefault };
        }

        [Fact]
        public async Task ClientAddresses_AreKeptPerClientWithOneShippingAddress()
        {
            // The using declaration disposes the scope, and every service taken from it, when the
            // test method ends.
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRequiredService<IClientAddressService>();
            var clientId = NewClientId();

            // The name has surrounding spaces on purpose; the first assertion expects the stored
            // name to be "Home", trimmed.
            var home = await service.Create(clientId, Address(" Home ", isDefault: true));
            // A second address marked default while one already is: the checks below expect the
            // newer one to become the shipping address and the older one to lose its default flag.
            var work = await service.Create(clientId, Address("Work", isDefault: true));

            Assert.Equal("Home", home.Name);
            Assert.Equal(work.Id, (await service.GetShippingAddress(clientId)).Id);
            Assert.False((await service.Get(clientId, home.Id)).IsDefault);

            // Updating the older address with IsDefault true takes the default back. The assertion
            // reads it through GetShippingAddress, so the new city proves both the edit and the
            // switch.
            await service.Update(clientId, new UpdateClientAddressRequest { Id = home.Id, Name = "Home", City = "Jeddah", Province = "Makkah", AddressLine1 = "Tahlia Street 3", IsDefault = true });
            Assert.Equal("Jeddah", (await service.GetShippingAddress(clientId)).City);

            // After the delete the client keeps only the home address. A fresh random client id
            // has no addresses, so GetAll gives an empty list rather than an error.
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
            // Created without the default flag, like every address in this test; that is why
            // GetShippingAddress further down finds no shipping address.
            var home = await service.Create(clientId, Address("Home"));

            // A second address with the same name for the same client is refused with
            // ClientAddress_DuplicatedName.
            var duplicate = await Assert.ThrowsAsync<KSAException>(() => service.Create(clientId, Address("Home")));
            Assert.Equal(KSAExceptionCode.ClientAddress_DuplicatedName, duplicate.Code);
            var work = await service.Create(clientId, Address("Work"));
            // Renaming another address to a name already in use is refused with the same code as a
            // duplicate create.
            var renamed = await Assert.ThrowsAsync<KSAException>(() => service.Update(clientId, new UpdateClientAddressRequest { Id = work.Id, Name = "Home", City = "Riyadh", Province = "Riyadh", AddressLine1 = "Olaya 1" }));
            Assert.Equal(KSAExceptionCode.ClientAddress_DuplicatedName, renamed.Code);
            // A first line holding markup characters is refused with its own code,
            // ClientAddress_InvalidAddressLine1.
            var badLine = await Assert.ThrowsAsync<KSAException>(() => service.Create(clientId, Address("Farm", line1: "<script>")));
            Assert.Equal(KSAExceptionCode.ClientAddress_InvalidAddressLine1, badLine.Code);
            // Asking for an address under a different client id gives the same not-found code as
            // an id that doesn't exist.
            var stranger = await Assert.ThrowsAsync<KSAException>(() => service.Get(NewClientId(), home.Id));
            Assert.Equal(KSAExceptionCode.ClientAddress_AddressIDNotFound, stranger.Code);
            // The client has addresses, but none is the default, so there is no shipping address
            // to return.
            var noShipping = await Assert.ThrowsAsync<KSAException>(() => service.GetShippingAddress(clientId));
            Assert.Equal(KSAExceptionCode.ClientAddress_AddressIDNotFound, noShipping.Code);
            // A null client id is reported as Client_NotFound rather than as an empty list.
            var noClient = await Assert.ThrowsAsync<KSAException>(() => service.GetAll(null));
            Assert.Equal(KSAExceptionCode.Client_NotFound, noClient.Code);
            // A national address is created and then sent a second time unchanged. The second
            // create is refused as a duplicate name, and the first keeps its IsNationalAddress
            // flag.
            var national = Address("National");
            national.IsNationalAddress = true;
            var kept = await service.Create(clientId, national);
            Assert.Equal(KSAExceptionCode.ClientAddress_DuplicatedName, (await Assert.ThrowsAsync<KSAException>(() => service.Create(clientId, national))).Code);
            Assert.True((await service.Get(clientId, kept.Id)).IsNationalAddress);
        }

        [Fact]
        public async Task DeviceDetails_AreAddedUpdatedOnNewVersionAndDeletedByToken()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRequiredService<IClientDeviceDetailsService>();
            var clientId = NewClientId();
            // A GUID in "N" format, 32 hex digits with no dashes, so no other test's device shares
            // this token.
            var token = Guid.NewGuid().ToString("N");
            var request = new ClientDeviceDetailsRequest { ClientId = clientId, Token = token, DeviceType = DeviceType.Android, CurrentVersion = "1.0" };

            // Creating again with the same token and version returns the existing record's Id, and
            // so does a create with a new version. The new version then replaces the old one on
            // that single record rather than adding a second.
            var added = await service.Create(request);
            Assert.Equal(added.Id, (await service.Create(request)).Id);
            request.CurrentVersion = "1.1";
            Assert.Equal(added.Id, (await service.Create(request)).Id);
            Assert.Equal("1.1", (await service.GetByClientId(clientId)).Items.Single().CurrentVersion);
            // A request whose token is the literal "None" is not stored, and Create returns null
            // for it.
            Assert.Null(await service.Create(new ClientDeviceDetailsRequest { ClientId = clientId, Token = "None" }));

            // DeleteByToken reports whether anything matched: true for the stored token, false for
            // an unknown one.
            Assert.True(await service.DeleteByToken(token));
            Assert.False(await service.DeleteByToken(Guid.NewGuid().ToString("N")));
            Assert.Empty((await service.GetByClientId(clientId)).Items);

            // Re-creating after the delete leaves exactly one record with version 1.2.
            request.CurrentVersion = "1.2";
            await service.Create(request);
            Assert.Equal("1.2", Assert.Single((await service.GetByClientId(clientId)).Items).CurrentVersion);
            // Registering the same token for another client moves the record: the first client's
            // list becomes empty, and the other client's single item still carries the Id from the
            // very first create.
            var otherClientId = NewClientId();
            await service.Create(new ClientDeviceDetailsRequest { ClientId = otherClientId, Token = token, DeviceType = DeviceType.Android, CurrentVersion = "1.2" });
            Assert.Empty((await service.GetByClientId(clientId)).Items);
            Assert.Equal(added.Id, Assert.Single((await service.GetByClientId(otherClientId)).Items).Id);
            Assert.True(await service.DeleteByToken(token));
        }

        [Fact]
        public async Task ClientInterests_AreShownSelectedAndReplaced()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRequiredService<IClientInterestService>();
            var interests = scope.ServiceProvider.GetRequiredService<IInterestRepository>();
            // GUID-suffixed English names keep each run's interests distinct, since the names must
            // be unique. The second argument to Add is passed as 1 in every repository Add call in
            // this file that takes one.
            var football = await interests.Add(new Interest { NameEN = "Football " + Guid.NewGuid(), NameAR = "كرة القدم", ImageEN = "en.png", ImageAR = "ar.png" }, 1);
            var music = await interests.Add(new Interest { NameEN = "Music " + Guid.NewGuid(), NameAR = "موسيقى" }, 1);
            var clientId = NewClientId();

            // A client with no saved interests still gets the full list, localized to the asked
            // language and with nothing selected.
            var shown = await service.GetClientInterests(clientId, ServiceLanguage.Arabic);
            Assert.Equal("كرة القدم", shown.Interests.Single(i => i.Id == football.Id).Name);
            Assert.DoesNotContain(shown.Interests, i => i.IsSelected);

            // The same DTO that was read is edited and sent back. UpdateClientInterests then
            // stores exactly the items marked selected.
            shown.Interests.Single(i => i.Id == football.Id).IsSelected = true;
            await service.UpdateClientInterests(clientId, shown);
            shown = await service.GetClientInterests(clientId, ServiceLanguage.English);
            Assert.Equal(new[] { football.Id }, shown.Interests.Where(i => i.IsSelected).Select(i => i.Id));

            // Switching the selection from football to music replaces the stored set, so
            // afterwards only music is selected.
            shown.Interests.Single(i => i.Id == football.Id).IsSelected = false;
            shown.Interests.Single(i => i.Id == music.Id).IsSelected = true;
            await service.UpdateClientInterests(clientId, shown);
            Assert.Equal(new[] { music.Id }, (await service.GetClientInterests(clientId, ServiceLanguage.English)).Interests.Where(i => i.IsSelected).Select(i => i.Id));
        }

        [Fact]
        public async Task Interests_AreAddedWithTheirImagesRenamedSelectedAndDeleted()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var service = services.GetRequiredService<IInterestService>();
            var attachments = services.GetAttachmentRepository();
            // Each call adds a new attachment with a fresh GUID for its name and URL, in the
            // Interest category and the given language. That gives every image a distinct Id.
            async Task<Attachment> Image(ServiceLanguage language)
            {
                var guid = Guid.NewGuid();
                return await attachments.Add(new Attachment(guid + ".png", guid, ".png", "http://127.0.0.1/" + guid + ".png", AttachmentCategory.Interest, language), 1);
            }
            var english = await Image(ServiceLanguage.English);
            var name = new LocalizedTextDTO { English = "Cycling " + Guid.NewGuid(), Arabic = "ركوب الدراجات" };

            // Adding the interest links its images: the English attachment's InterestId points at
            // the new interest afterwards.
            var added = await service.AddInterest(new InterestDTO { Name = name, EnglishImageId = english.Id, ArabicImageId = (await Image(ServiceLanguage.Arabic)).Id }, 1);
            Assert.Equal(added.Id, (await attachments.Get(english.Id)).InterestId);
            // Reusing the same localized name is refused with InterestDuplicatedName.
            Assert.Equal(KSAExceptionCode.Interests.InterestDuplicatedName, (await Assert.ThrowsAsync<KSAException>(() => service.AddInterest(new InterestDTO { Name = name, EnglishImageId = english.Id, ArabicImageId = english.Id }, 1))).Code);
            var newEnglish = await Image(ServiceLanguage.English);
            // The edit sends only an English name and a new English image. The result carries the
            // new name and the new image's URL, and the replaced attachment is unlinked, with its
            // InterestId set back to null.
            var edited = await service.EditDetails(added.Id, new InterestDTO { Name = new LocalizedTextDTO { English = "Biking" }, EnglishImageId = newEnglish.Id }, 2);
            Assert.Equal(("Biking", newEnglish.FileUrl), (edited.Name.English, edited.ImageEN));
            Assert.Null((await attachments.Get(english.Id)).InterestId);

            // SaveSelected is checked against a real Client row, because the test also reads that
            // row's InterestsSelected flag after the save.
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid() });
            await service.SaveSelected(new ClientInterestsRequest { Interests = { added.Id } }, client.Id);
            Assert.Equal(new[] { added.Id }, (await services.GetRequiredService<IClientInterestRepository>().GetClientsInterests(client.Id)).Select(i => i.InterestId));
            Assert.True((await services.GetClientRepository().Find(client.Id)).InterestsSelected);
            // A second delete of the same interest is refused with InterestNotFound.
            await service.Delete(added.Id);
            Assert.Equal(KSAExceptionCode.Interests.InterestNotFound, (await Assert.ThrowsAsync<KSAException>(() => service.Delete(added.Id))).Code);
        }

        /// <summary>
        /// Stores a ClientMsisdn for the number under a new random client id and returns the stored
        /// row. When inBss is true, a customer with a random id number and a subscriber for that
        /// number, whose ICCID is built by concatenation with the number, are first added to the
        /// BSS store. With inBss false the number exists only in the database.
        /// </summary>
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
            // The primary is given a number starting with "5970", while the secondary uses the
            // default prefix.
            var primary = await Line(scope.ServiceProvider, NewNumber("5970"));
            var secondary = await Line(scope.ServiceProvider, NewNumber());

            // The secondary number is sent with "966" in front; the returned MSISDN equals the
            // stored number without it.
            var added = await service.AddSecondaryLine(primary.ClientId, null, new SecondaryLineRequest { MSISDN = "966" + secondary.PhoneNumber, NickName = "Mum" });
            Assert.Equal(secondary.PhoneNumber, added.MSISDN);

            // The primary's list holds its own line first and then the secondary. Only the first
            // entry is both primary and default.
            var lines = await service.GetMySecondaryLines(primary.ClientId, null);
            Assert.Equal(new[] { primary.PhoneNumber, secondary.PhoneNumber }, lines.Select(l => l.MSISDN));
            Assert.True(lines[0].IsPrimary && lines[0].IsDefault);

            // Making the secondary the default takes the default from the primary entry. From the
            // secondary's side, GetMyPrimaryLines names the primary's number, and GetByMsisdn
            // finds the link by the bare number.
            await service.SetSecondaryLineAsDefault(primary.ClientId, added.Id);
            lines = await service.GetMySecondaryLines(primary.ClientId, null);
            Assert.False(lines[0].IsDefault);
            Assert.True(lines[1].IsDefault);
            Assert.Equal(primary.PhoneNumber, (await service.GetMyPrimaryLines(secondary.ClientId)).Single().MSISDN);
            Assert.Equal(added.Id, (await service.GetByMsisdn(primary.ClientId, secondary.PhoneNumber)).Id);

            // The owner of the secondary line can't delete the link. Only the primary client can,
            // and a wrong caller sees SecondaryLineNotFound.
            var notOwner = await Assert.ThrowsAsync<KSAException>(() => service.DeleteSecondaryLine(secondary.ClientId, null, added.Id));
            Assert.Equal(KSAExceptionCode.SecondaryLine.SecondaryLineNotFound, notOwner.Code);
            // After the owner deletes the link, the primary's list keeps just its own line, and
            // the secondary has no primary lines left.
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
            // A line given a number starting with "5500", used below as the primary side of a
            // check that is refused with SecondaryLineInvalidLine.
            var prepaid = await Line(scope.ServiceProvider, NewNumber("5500"));
            var secondary = await Line(scope.ServiceProvider, NewNumber());
            // A number with no subscriber in the BSS store and no database row.
            var outsideBss = NewNumber();
            // Adds a link so the duplicate check below has something to match.
            await service.AddSecondaryLine(primary.ClientId, null, new SecondaryLineRequest { MSISDN = secondary.PhoneNumber });

            // Runs ValidateSecondaryLine and expects the given code. The code is taken as Enum so
            // codes from different nested groups of KSAExceptionCode can be passed.
            async Task Refused(Enum code, int primaryClientId, string msisdn)
            {
                var ex = await Assert.ThrowsAsync<KSAException>(() => service.ValidateSecondaryLine(primaryClientId, new BaseSecondaryLineRequest { MSISDN = msisdn }));
                Assert.Equal(code, ex.Code);
            }

            // The same number written with "+966" in front is still seen as the existing link.
            await Refused(KSAExceptionCode.SecondaryLine.SecondaryLineDuplicate, primary.ClientId, "+966" + secondary.PhoneNumber);
            // A client can't add its own primary number as a secondary line.
            await Refused(KSAExceptionCode.SecondaryLine.SecondaryLineSameAsPrimaryMSISDN, primary.ClientId, primary.PhoneNumber);
            await Refused(KSAExceptionCode.SecondaryLine.SecondaryLineInvalidLine, prepaid.ClientId, secondary.PhoneNumber);
            // A number the BSS store doesn't know is refused with SecondaryLineNotActive.
            await Refused(KSAExceptionCode.SecondaryLine.SecondaryLineNotActive, primary.ClientId, outsideBss);
            // With a client id that has no line, adding fails with ClientNotFound.
            var unknown = await Assert.ThrowsAsync<KSAException>(() => service.AddSecondaryLine(NewClientId(), null, new SecondaryLineRequest { MSISDN = outsideBss }));
            Assert.Equal(KSAExceptionCode.Client.ClientNotFound, unknown.Code);
            // Listing without a client id at all is reported as Unauthenticated rather than as not
            // found.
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
            // Records a pick of the number by this client, under this GUID and the Platinum tier.
            // Validation must match all three values.
            await scope.ServiceProvider.GetRequiredService<IPickedMsisdnLogRepository>().Add(new PickedMsisdnLog { ClientId = clientId, Msisdn = number, NumberTier = NumberTiers.Platinum, IsPick = true }, guid);

            // The matching call returns without throwing.
            await service.Validate(number, clientId, guid, NumberTiers.Platinum);

            // Each attempt changes one of tier, GUID or client. Every one of them is refused with
            // Order__MSISDN_Has_Not_Been_Verified.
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
            // The ICCID is built by concatenation with the number, so this card matches only this
            // run's number.
            await scope.ServiceProvider.GetRequiredService<ISimCardRepository>().Add(new SimCard { ICCID = "8996601" + number, MSISDN = number });

            Assert.True((await service.IsExistSimCardInfo(new SimCardInfoModel { ICCID = "8996601" + number, MSISDN = number })).IsExist);
            // An ICCID paired with a different number doesn't return IsExist false; it throws with
            // code SimCardInfo.
            var ex = await Assert.ThrowsAsync<KSAException>(() => service.IsExistSimCardInfo(new SimCardInfoModel { ICCID = "8996601" + number, MSISDN = NewNumber() }));
            Assert.Equal(KSAExceptionCode.SimCardInfo, ex.Code);
        }

        [Fact]
        public async Task ClientQueries_GiveTheProfileGridAndPurchasedSims()
        {
            using var scope = _fixture.Scope();
            var clients = scope.ServiceProvider.GetRequiredService<IClientRepository>();
            // The marker goes into both clients' emails and national ids, so the searches below
            // can't match clients from other tests.
            var marker = Guid.NewGuid().ToString("N");
            var client = await clients.Add(new Client { FirstName = "Huda", Email = marker + "@example.com", CommunicationEmail = "c" + marker + "@example.com", NationalityId = marker.Substring(0, 10), Nationality = 3, Status = ClientStatus.Active, Guid = Guid.NewGuid() });
            // A second client with the same national id, but Registered rather than Active. It is
            // what the status filters below must leave out.
            await clients.Add(new Client { FirstName = "Other", Email = "o" + marker + "@example.com", NationalityId = marker.Substring(0, 10), Status = ClientStatus.Registered });
            // Two lines for the client. The expected profile number and SIM type are those of the
            // first, the eSIM line.
            var line = await scope.ServiceProvider.GetRequiredService<IClientMsisdnRepository>().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = NewNumber(), SimType = SimType.Esim });
            await scope.ServiceProvider.GetRequiredService<IClientMsisdnRepository>().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = NewNumber() });

            var profile = await clients.GetClientProfileInfo(client.Id);
            Assert.Equal(line.PhoneNumber, profile.RdbPhoneNumber);
            Assert.Equal(SimType.Esim, profile.ClientMsisdnSimType);
            Assert.Equal(3, profile.Nationality);
            Assert.Equal(line.PhoneNumber, (await clients.GetClientInfo(client.Id)).ActivePhoneNumber);
            // GetByEmail with true finds the client by its communication email; with false the
            // same address finds nothing.
            Assert.Equal(client.Id, (await clients.GetByEmail("c" + marker + "@example.com", true)).Id);
            Assert.Null(await clients.GetByEmail("c" + marker + "@example.com", false));
            // Of the two clients sharing the national id, only the Active one is returned.
            Assert.Equal(new[] { client.Id }, (await clients.ActiveAccountsByNationalId(marker.Substring(0, 10))).Select(c => c.Id));

            // The search marker matches both clients' emails, but the Active status filter keeps
            // only the first. That is why each grid and total below expects exactly one client.
            var parameters = new ClientParameters { Search = marker, Status = ClientStatus.Active, PerPage = 10 };
            Assert.Equal(new[] { client.Id }, (await clients.GetGridView(parameters)).Select(c => c.Id));
            var service = scope.ServiceProvider.GetRequiredService<TorroRex.Services.Services.Contracts.IClientService>();
            var totals = await service.GetTotalsWithData(parameters);
            Assert.Equal(1, totals.Count);
            Assert.Equal("Huda", totals.Data.Single().FirstName);
            Assert.Equal(1, (await service.GetClientTotals(parameters)).Count);
            Assert.Equal(new[] { client.Id }, (await service.GetGridView(parameters)).Items.Select(c => c.Id));
            // Counts both lines stored for the client above.
            Assert.Equal(2, (await service.GetAllClientMsisdns(client.Id)).Count());
        }

        [Fact]
        public async Task PurchasedSims_JoinEachOrderWithItsExtraSims()
        {
            using var scope = _fixture.Scope();
            var orders = scope.ServiceProvider.GetRequiredService<IOtoOrderRepository>();
            var extraSims = scope.ServiceProvider.GetRequiredService<IExtraSimOtoOrderRepository>();
            var clientId = NewClientId();
            // The first order is paid; the second has no payment status set.
            var paid = await orders.Add(new OtoOrder { ClientId = clientId, MSISDN = NewNumber(), BoughtItemName = "SIM", Type = OrderType.NewSim, PaymentStatus = DeliveryPaymentStatus.Paid });
            await orders.Add(new OtoOrder { ClientId = clientId, MSISDN = NewNumber(), BoughtItemName = "SIM", Type = OrderType.NewSim });
            // Two extra SIMs on the paid order: one failed, one activated.
            var failed = await extraSims.Add(new ExtraSimOtoOrder { OtoOrderId = paid.Id, Msisdn = NewNumber(), SimType = SimType.Esim, ActivationStatus = SimActivationStatus.Failed, AddedDate = DateTime.UtcNow });
            var activated = await extraSims.Add(new ExtraSimOtoOrder { OtoOrderId = paid.Id, Msisdn = NewNumber(), ActivationStatus = SimActivationStatus.Activated, AddedDate = DateTime.UtcNow });

            // Counts 3 rows: 2 for the paid order, one per extra SIM, plus 1 for the unpaid order,
            // which has no extras. With true only the paid order's 2 rows remain, both carrying
            // its Id.
            Assert.Equal(3, (await orders.GetClientPurchasedSims(clientId, false)).Count());
            var paidSims = (await orders.GetClientPurchasedSims(clientId, true)).ToList();
            Assert.Equal(2, paidSims.Count);
            Assert.All(paidSims, s => Assert.Equal(paid.Id, s.OrderId));
            // The failed extra SIM is the one expected as the latest inactive extra SIM order.
            Assert.Equal(failed.Id, (await orders.GetClientsLatestInactiveExtraSimOrder(clientId)).ExtraSimId);
            Assert.Contains(await extraSims.GetFailedExtraSims(1), e => e.Id == failed.Id);
            // Only the paid order has extra SIMs, so it is the only order listed.
            Assert.Equal(new[] { paid.Id }, (await orders.GetExtraSimOrders(clientId)).Select(o => o.Id));

            var service = scope.ServiceProvider.GetRequiredService<IClientService>();
            // The client's extra SIMs are expected in insertion order: the failed one, then the
            // activated one.
            Assert.Equal(new[] { failed.Msisdn, activated.Msisdn }, (await service.GetMyExtraSIMs(clientId)).Select(s => s.MSISDN));
            Assert.Contains(await service.GetClientPurchasedSimList(clientId, true), s => s.IsPrimary && s.MSISDN == paid.MSISDN);
            // A cancelled extra SIM is added, yet the count stays at 2, so cancelled ones are left
            // out of the list.
            await extraSims.Add(new ExtraSimOtoOrder { OtoOrderId = paid.Id, Msisdn = NewNumber(), ActivationStatus = SimActivationStatus.Cancelled, AddedDate = DateTime.UtcNow });
            Assert.Equal(2, (await service.GetMyExtraSIMs(clientId)).Count);
        }

        // A BSS customer of nationality 106 whose number holds the primary offering of a plan the database knows.
        private static async Task<PrimaryPlan> BssLine(IServiceProvider services, string number, PrimaryPlan plan)
        {
            // A random id number keeps every customer distinct in the BSS store.
            var customer = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = "Reem", LastName = "Saad", Nationality = "106", IdType = "1", IdNum = Guid.NewGuid().ToString("N") });
            // Ties the offering id to the number, so each call's plan has its own offering id.
            plan.OfferingId = "CL" + number;
            // The subscriber's offering list gets one primary offering with the plan's offering
            // id, matching PrimaryOfferingId.
            HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = number, CustId = customer.CustId, ICCID = "8996601" + number, PrimaryOfferingId = plan.OfferingId }).Offerings.Add(new HuaweiOffering { OfferingId = plan.OfferingId, Primary = true });
            // A nationality row with SematiNationalityId 106 is added on every call. Later tests
            // read it back through GetBySematiNationalityId(106).
            await services.GetNationalityRepository().Add(new Nationality { NameEN = "Jordanian", SematiNationalityId = 106 });
            // The stored plan replaces the argument, so callers get the saved entity with its Id.
            plan = await services.GetPrimaryPlanRepository().Add(plan);
            // Removes whatever is cached under this key, so a plan list cached before this plan
            // was stored isn't reused by the service.
            services.GetRequiredService<IMemoryCache>().Remove("Client:client-primary-plans-all");
            return plan;
        }

        [Fact]
        public async Task ClientProfile_IsAddedFromTheBssAndShownInDetailsBasicProfileAndDefaultNumber()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRequiredService<IClientService>();
            var number = NewNumber();
            var plan = await BssLine(scope.ServiceProvider, number, new PrimaryPlan { PaymentType = PaymentType.PostPaid, NameEN = "Smart" });

            // AddNewClient builds the client from the BSS customer of the number; the customer's
            // first name comes back through GetDetails.
            var line = await service.AddNewClient(number);
            Assert.Equal("Reem", (await service.GetDetails(line.ClientId)).FirstName);
            var basic = await service.GetBasicProfileInfo(line.ClientId);
            Assert.Equal((number, plan.OfferingId), (basic.PhoneNumber, basic.PlanOfferingId));
            // A client whose line is in the BSS store has IsBrireroNumber set on the default
            // number. A client whose phone number the store doesn't know doesn't.
            Assert.True((await service.GetDefaultPhoneNumber(line.ClientId)).IsBrireroNumber);

            var outsideBss = await scope.ServiceProvider.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), PhoneNumber = NewNumber() });
            Assert.False((await service.GetDefaultPhoneNumber(outsideBss.Id)).IsBrireroNumber);
            // An id that can't exist, -1, gives ClientNotFound.
            Assert.Equal(KSAExceptionCode.Client.ClientNotFound, (await Assert.ThrowsAsync<KSAException>(() => service.GetDetails(-1))).Code);
        }

        [Fact]
        public async Task MobileClientProfile_OfAnActiveClientCarriesItsPlanAndIsNotBlocked()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var number = NewNumber();
            var plan = await BssLine(services, number, new PrimaryPlan { PaymentType = PaymentType.Prepaid, NameEN = "Flex" });
            // Reads back the nationality BssLine stored, so the client's Nationality holds that
            // row's database Id.
            var nationality = await services.GetNationalityRepository().GetBySematiNationalityId(106);
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), FirstName = "Reem", Nationality = nationality.Id, Status = ClientStatus.Active });
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = number });

            // The mobile profile of this active client carries the plan's offering id, and
            // IsBlocked is false.
            var profile = await services.GetRequiredService<IClientService>().GetMobileClientProfile(client.Id, null, ServiceLanguage.English);
            Assert.Equal((plan.OfferingId, false), (profile.PlanOfferingId, profile.IsBlocked));
        }

        [Fact]
        public async Task GuestStatus_GivesTheLinePlanSimTypeAndOpenSimReplacement()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var number = NewNumber();
            var plan = await BssLine(services, number, new PrimaryPlan { PaymentType = PaymentType.Prepaid, NameEN = "Flex" });
            // A ten-character national id: "2" followed by nine digits taken from a new number.
            var nationalId = "2" + NewNumber().Substring(0, 9);
            var backup = NewNumber();
            // The People table maps the national id to the backup number with "966" in front,
            // which GetGuestStatus matches against the backup number in the request.
            SematiStandIn.People[nationalId] = "966" + backup;
            // The Sims table marks the line as an eSIM.
            SalesAppStandIn.Sims[number] = new SalesAppStandIn.Sim { MSISDN = number, IsESIM = true };
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), NationalityId = nationalId, Email = "g" + number + "@example.com" });
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = number });
            // An open SIM replacement order whose ICCID is built by concatenation with the number;
            // the status is expected to report this order's Id and ICCID.
            var replacement = await services.GetOtoOrderRepository().Add(new OtoOrder { ClientId = client.Id, MSISDN = number, ICCID = "8996602" + number, Type = OrderType.SimReplacement });
            var service = services.GetRequiredService<IClientService>();

            // The status combines the database, the BSS store and both tables. GetGuestStatus also
            // writes the eSIM type back to the stored line, as the next assertion checks.
            var status = await service.GetGuestStatus(new GuestStatusRequest { BrireroNumber = "966" + number, BackupPhoneNumber = backup, NationalId = nationalId }, ServiceLanguage.English, SessionTokenType.Android);
            Assert.Equal((SimType.Esim, replacement.Id, "8996602" + number, plan.OfferingId, client.Email), (status.SimType, status.SimReplacementOrderId, status.ICCID, status.PrimaryPlan.OfferingId, status.Email));
            Assert.Equal(SimType.Esim, (await services.GetClientMsisdnRepository().GetByBrireroNumber(number)).SimType);
            // Another national id mapped to the same backup number but held by no client gives
            // NationalIdNotFound. This call sends the number without the "966" prefix.
            var otherId = "2" + NewNumber().Substring(0, 9);
            SematiStandIn.People[otherId] = "966" + backup;
            Assert.Equal(KSAExceptionCode.Client.NationalIdNotFound, (await Assert.ThrowsAsync<KSAException>(() => service.GetGuestStatus(new GuestStatusRequest { BrireroNumber = number, BackupPhoneNumber = backup, NationalId = otherId }, ServiceLanguage.English, SessionTokenType.Android))).Code);
        }

        [Fact]
        public async Task ClientNationalityAndNationalId_ChangeOnlyToAMatchingKnownNationality()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            await services.GetNationalityRepository().Add(new Nationality { NameEN = "Jordanian", SematiNationalityId = 106 });
            // Nationality stores the row's database Id, not 106, so the expected value comes from
            // this lookup.
            var jordanian = await services.GetNationalityRepository().GetBySematiNationalityId(106);
            var clients = services.GetClientRepository();
            var client = await clients.Add(new Client { Guid = Guid.NewGuid(), NationalityId = "2" + NewNumber().Substring(0, 9) });
            var service = services.GetRequiredService<IClientService>();

            await service.ChangeNationality(new ChangeNationalityRequest { ClientId = client.Id, SematiNationalityId = 106 });
            Assert.Equal(jordanian.Id, (await clients.Find(client.Id)).Nationality);
            var newId = "2" + NewNumber().Substring(0, 9);
            // Changing to a new national id that also starts with "2" is accepted with nationality
            // 106.
            await service.ChangeNationalityOrNationalId(new ChangeSematiNationalityRequest { SematiNationalityId = 106, NationalityId = newId }, client.Id);
            Assert.Equal(newId, (await clients.Find(client.Id)).NationalityId);

            // The same id with its first digit changed to "1" is refused with
            // NationalityMistmatch. An unknown SematiNationalityId is refused with
            // ClientsNationalityNotFound.
            Assert.Equal(KSAExceptionCode.Client.NationalityMistmatch, (await Assert.ThrowsAsync<KSAException>(() => service.ChangeNationalityOrNationalId(new ChangeSematiNationalityRequest { SematiNationalityId = 106, NationalityId = "1" + newId.Substring(1) }, client.Id))).Code);
            Assert.Equal(KSAExceptionCode.Client.ClientsNationalityNotFound, (await Assert.ThrowsAsync<KSAException>(() => service.ChangeNationality(new ChangeNationalityRequest { ClientId = client.Id, SematiNationalityId = 987654 }))).Code);
        }

        [Fact]
        public async Task ClientPassword_IsChangedAndTheClientIsMailed()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var passwords = services.GetPasswordService();
            var guid = Guid.NewGuid();
            var email = Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";
            // The password is hashed with the client's Guid, the same Guid ValidatePassword needs
            // below.
            var client = await services.GetClientRepository().Add(new Client { Guid = guid, FirstName = "Huda", Email = email, Password = passwords.HashPassword("Secret#123", guid) });
            var service = services.GetRequiredService<IClientService>();

            // After the change the stored hash validates the new password, and a mail has gone to
            // the client's address.
            await service.ChangePassword(new ChangePasswordDTO { OldPassword = "Secret#123", NewPassword = "Changed#456", RepeatPassword = "Changed#456" }, client.Id, ServiceLanguage.English);
            Assert.True(passwords.ValidatePassword("Changed#456", guid, (await services.GetClientRepository().Find(client.Id)).Password));
            Assert.NotNull(BackEndFixture.ReceivedMail(email));
            // The old password no longer works, so InvalidCredentials. The next call gives the
            // correct current password, so its refusal comes only from the repeat not matching.
            Assert.Equal(KSAExceptionCode.General.InvalidCredentials, (await Assert.ThrowsAsync<KSAException>(() => service.ChangePassword(new ChangePasswordDTO { OldPassword = "Secret#123", NewPassword = "Other#789", RepeatPassword = "Other#789" }, client.Id, ServiceLanguage.English))).Code);
            Assert.Equal(KSAExceptionCode.General.PasswordsDoNotMatch, (await Assert.ThrowsAsync<KSAException>(() => service.ChangePassword(new ChangePasswordDTO { OldPassword = "Changed#456", NewPassword = "Other#789", RepeatPassword = "Other#780" }, client.Id, ServiceLanguage.English))).Code);
        }

        [Fact]
        public async Task ExtraAndJuniorSims_AreAllowedByTheMainPlanLessThoseInUse()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var number = NewNumber();
            // The plan grants two free SIMs.
            await BssLine(services, number, new PrimaryPlan { PaymentType = PaymentType.Prepaid, FreeSimCount = 2, IsBlue = true });
            var extra = NewNumber();
            // The Sims table lists one extra SIM under the main number.
            SalesAppStandIn.Sims[number] = new SalesAppStandIn.Sim { MSISDN = number, ExtraSims = { new SalesAppStandIn.Sim { MSISDN = extra } } };
            var clientId = NewClientId();
            var order = await services.GetOtoOrderRepository().Add(new OtoOrder { ClientId = clientId, MSISDN = number, BoughtItemName = "SIM", Type = OrderType.NewSim, PaymentStatus = DeliveryPaymentStatus.Paid });
            await services.GetExtraSimOtoOrderRepository().Add(new ExtraSimOtoOrder { OtoOrderId = order.Id, Msisdn = extra, ActivationStatus = SimActivationStatus.Activated, AddedDate = DateTime.UtcNow });
            var juniors = services.GetJuniorBlueLogRepository();
            // Two junior logs for the number, one with Success and one with JuniorApprovalStatus.
            // The expected junior count is 1.
            await juniors.Add(new JuniorBlueLog { ParentMsisdn = number, JuniorMsisdn = NewNumber(), Status = BlueFlowStatus.Success });
            await juniors.Add(new JuniorBlueLog { ParentMsisdn = number, JuniorMsisdn = NewNumber(), Status = BlueFlowStatus.JuniorApprovalStatus });
            var service = services.GetRequiredService<IClientService>();

            // Expected: 1 extra SIM in use, 1 free SIM left (the plan's 2 less the 1 in use), 1
            // junior SIM, and the paid order as the latest extra SIM order. The number is accepted
            // with "966" in front here and bare in the next call.
            var allowed = await service.GetAllowedExtraSimInfo(clientId, "966" + number, ServiceLanguage.English);
            Assert.Equal((1, 1, 1, order.Id), (allowed.ExtraSimsCount, allowed.FreeSimCount, allowed.JuniorSimsCount, allowed.LatestExtraSimOrderId));
            Assert.Equal(1, (await service.GetAllowedJoniorSimInfo(clientId, number, ServiceLanguage.English)).JuniorSimsCount);
            var unknownPlan = NewNumber();
            // A subscriber whose primary offering has no plan in the database makes
            // GetAllowedExtraSimInfo fail with Plan.NotFound.
            HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = unknownPlan, PrimaryOfferingId = "none" }).Offerings.Add(new HuaweiOffering { OfferingId = "none", Primary = true });
            Assert.Equal(KSAExceptionCode.Plan.NotFound, (await Assert.ThrowsAsync<KSAException>(() => service.GetAllowedExtraSimInfo(clientId, unknownPlan, ServiceLanguage.English))).Code);
        }

        [Fact]
        public async Task ExtraSims_OfANewLineOrPortInOrderAreActivatedInTheBssAndOthersMarkedFailed()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var number = NewNumber();
            var plan = await BssLine(services, number, new PrimaryPlan { PaymentType = PaymentType.Prepaid });
            // A prepaid multi-SIM plan with its own offering id, built from the number, is stored
            // before activation.
            await services.GetPrimaryPlanRepository().Add(new PrimaryPlan { OfferingId = "MS" + number, PaymentType = PaymentType.Prepaid, IsMultiSimPlan = true, Price = 1 });
            var nationality = await services.GetNationalityRepository().GetBySematiNationalityId(106);
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), FirstName = "Reem", Nationality = nationality.Id, NationalityId = "2" + NewNumber().Substring(0, 9), IsNewPool = false });
            var orders = services.GetOtoOrderRepository();
            // The types the SIM order creator writes for a new line and a ported number.
            var newLine = await orders.Add(new OtoOrder { ClientId = client.Id, MSISDN = number, Type = OrderType.NewLine, SimType = SimType.PSIM, SelectedPlanId = plan.Id });
            var mnp = await orders.Add(new OtoOrder { ClientId = client.Id, MSISDN = number, Type = OrderType.MNP, SimType = SimType.PSIM, SelectedPlanId = plan.Id });
            var op = await services.GetOperatorRepository().Add(new Operator { NameEN = "Other Telecom", NameAR = "مشغل آخر" });
            // Records an in-progress port-in of the number for the client.
            await services.GetNumberPortabilityRepository().Add(new PortInRequest { ClientId = client.Id, MSISDN = number, CurrentOperatorId = op.Id, Status = NumberPortingStatus.InProgress, RequestedAt = DateTime.UtcNow });
            var newSim = await orders.Add(new OtoOrder { ClientId = client.Id, MSISDN = number, Type = OrderType.NewSim, SimType = SimType.PSIM, SelectedPlanId = plan.Id });
            var extraSims = services.GetExtraSimOtoOrderRepository();
            // One extra SIM each on the new-line order, the port-in order and the new-SIM order.
            // Each of the first two has an ICCID built by concatenation with the number.
            var extra = await extraSims.Add(new ExtraSimOtoOrder { OtoOrderId = newLine.Id, Msisdn = NewNumber(), ICCID = "8996603" + number, SimType = SimType.PSIM, AddedDate = DateTime.UtcNow });
            var ported = await extraSims.Add(new ExtraSimOtoOrder { OtoOrderId = mnp.Id, Msisdn = NewNumber(), ICCID = "8996604" + number, SimType = SimType.PSIM, AddedDate = DateTime.UtcNow });
            var other = await extraSims.Add(new ExtraSimOtoOrder { OtoOrderId = newSim.Id, Msisdn = NewNumber(), SimType = SimType.PSIM, AddedDate = DateTime.UtcNow });
            // The number is already a BSS subscriber: the BSS refuses this eSIM's sale order (RESOURCE_SOLD).
            var portedInUse = await extraSims.Add(new ExtraSimOtoOrder { OtoOrderId = mnp.Id, Msisdn = number, ICCID = "8996605" + number, SimType = SimType.ESIM, AddedDate = DateTime.UtcNow });

            // All four are activated in one call. The new-line and port-in extras become Activated
            // and appear as subscribers in the BSS store. The new-SIM extra and the eSIM whose
            // number is already a subscriber are marked Failed.
            await services.GetRequiredService<IClientService>().ActivateExtraSims(new[] { extra, ported, other, portedInUse });
            Assert.Equal((SimActivationStatus.Activated, SimActivationStatus.Activated), ((await extraSims.Find(extra.Id)).ActivationStatus, (await extraSims.Find(ported.Id)).ActivationStatus));
            Assert.NotNull(HuaweiStandIn.Store.FindSubscriber(extra.Msisdn));
            Assert.NotNull(HuaweiStandIn.Store.FindSubscriber(ported.Msisdn));
            Assert.Equal(SimActivationStatus.Failed, (await extraSims.Find(other.Id)).ActivationStatus);
            Assert.Equal(SimActivationStatus.Failed, (await extraSims.Find(portedInUse.Id)).ActivationStatus);
        }

        [Fact]
        public async Task SimReplacementOrders_OfTheNumberAreCancelled()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            // The line exists only in the database, since no BSS subscriber is needed here.
            var line = await Line(services, NewNumber(), inBss: false);
            var orders = services.GetOtoOrderRepository();
            await orders.Add(new OtoOrder { ClientId = line.ClientId, MSISDN = line.PhoneNumber, Type = OrderType.SimReplacement });
            // Two replacement orders, one still open and one already activated.
            await orders.Add(new OtoOrder { ClientId = line.ClientId, MSISDN = line.PhoneNumber, Type = OrderType.SimReplacement, SimReplacementActivationStatus = SimActivationStatus.Activated });
            var service = services.GetRequiredService<IClientService>();

            // Cancelling by the number with "966" in front sets every replacement order of the
            // client to Cancelled. Afterwards no last replacement order id is returned.
            await service.CancelSimReplacementOrder("966" + line.PhoneNumber);
            Assert.All(await orders.GetSimReplacementOrders(line.ClientId), o => Assert.Equal(SimActivationStatus.Cancelled, o.SimReplacementActivationStatus));
            Assert.Null(await orders.GetClientLastSimReplacementOrderID(line.ClientId));
            // A number with no client gives NoClientFound.
            Assert.Equal(KSAExceptionCode.Client.NoClientFound, (await Assert.ThrowsAsync<KSAException>(() => service.CancelSimReplacementOrder(NewNumber()))).Code);
        }

        [Fact]
        public async Task CloneClient_AddsAJuniorCopyWithItsOwnKeyAndNoPassword()
        {
            using var scope = _fixture.Scope();
            var clients = scope.ServiceProvider.GetClientRepository();
            var email = Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";
            var client = await clients.Add(new Client { Guid = Guid.NewGuid(), FirstName = "Salem", Email = email, Password = "hash", Status = ClientStatus.Active });

            // The copy gets a new Id and Guid, the email with "_Junior" appended, the password
            // "NOT SET", and the given SIM type and status. The first name is copied, and the
            // source client's email is left unchanged.
            var clone = await scope.ServiceProvider.GetRequiredService<IClientService>().CloneClient(client.Id, SimType.Esim, ClientStatus.Registered);
            var stored = await clients.Find(clone.Id);
            Assert.NotEqual(client.Id, stored.Id);
            Assert.NotEqual(client.Guid, stored.Guid);
            Assert.Equal(("Salem", email + "_Junior", "NOT SET", SimType.Esim, ClientStatus.Registered), (stored.FirstName, stored.Email, stored.Password, stored.SimType, stored.Status));
            Assert.Equal(email, (await clients.Find(client.Id)).Email);
        }
    }
}
