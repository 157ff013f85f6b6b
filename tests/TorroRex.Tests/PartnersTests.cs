/*
 * Runs the back-end's partner services end to end against the static tables of SematiStandIn,
 * ITGStandIn, DingStandIn, AdjustStandIn and the other *StandIn classes. Each test opens a DI
 * scope from the shared BackEndFixture and resolves one service. It seeds those tables and the
 * repositories with keys made unique by Unique, so tests that share them don't collide. It then
 * calls the service and checks both the returned values and what was written back to the tables or
 * repositories. Refusals are compared by KSAException.Code, and shared static switches and
 * settings are put back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MailChimp.Net;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Absher;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.ClientModels.Mobile;
using TorroRex.Entities.API.Models.DingModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.ITGModels;
using TorroRex.Entities.API.Models.MailChimpModel;
using TorroRex.Entities.API.Models.PlanModels;
using TorroRex.Entities.API.Models.Prireno;
using TorroRex.Entities.API.Models.PromoOffersModels;
using TorroRex.Entities.API.Models.SematiModels;
using TorroRex.Entities.API.Models.SematiModels.CheckEligibilityService;
using TorroRex.Entities.API.Models.SematiModels.IndividualService;
using TorroRex.Entities.API.Models.SematiModels.LoginService;
using TorroRex.Entities.API.Models.T2Models;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.AbsherSettings;
using TorroRex.Entities.Enums.Plan;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.StandIns;
using Xunit;

namespace TorroRex.Tests
{
    /// <summary>
    /// Being in the "BackEnd" xUnit collection gives these tests the shared BackEndFixture and
    /// keeps them from running in parallel with the rest of the collection. This matters because
    /// they all write to the same static *StandIn tables and to the same configuration settings.
    /// </summary>
    [Collection("BackEnd")]
    public class PartnersTests
    {
        /// <summary>
        /// Shared across the collection. Each test takes a fresh DI scope from it with Scope() and
        /// disposes it through using, so scoped services and repositories don't carry over between
        /// tests.
        /// </summary>
        private readonly BackEndFixture _fixture;

        /// <summary>
        /// xUnit passes in the collection's single BackEndFixture instance.
        /// </summary>
        public PartnersTests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Returns the prefix followed by exactly `digits` decimal digits taken from a new GUID's
        /// hash. The absolute hash is left-padded with zeros and then cut to its leading digits.
        /// For example, 4821 with digits 8 gives "00004821", and 1234567890 with digits 8 gives
        /// "12345678". Values differ from run to run, but only by chance, so they are not
        /// guaranteed distinct.
        /// </summary>
        private static string Unique(string prefix, int digits)
        {
            return prefix + Math.Abs(Guid.NewGuid().GetHashCode()).ToString().PadLeft(digits, '0').Substring(0, digits);
        }

        /// <summary>
        /// Login returns a token that is tied to the user, and refuses a wrong password or a
        /// missing request.
        /// </summary>
        [Fact]
        public async Task SematiLoginGivesATokenOnlyForAKnownUser()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetLoginService();
            var user = Unique("user", 8);
            // The login service accepts this user only because it was seeded into
            // SematiStandIn.Users with this password.
            SematiStandIn.Users[user] = "secret";

            var token = await service.GenerateLoginToken(new LoginServiceRequestModel { UserName = user, Password = "secret" });
            // The returned token is the key in SematiStandIn.Tokens, so this lookup proves the
            // token was issued for this user and is not just any value.
            Assert.Equal(user, SematiStandIn.Tokens[token]);

            // A wrong password for a known user comes back as the Semati NoHit code, not as a
            // general failure.
            var wrong = await Assert.ThrowsAsync<KSAException>(() => service.GenerateLoginToken(new LoginServiceRequestModel { UserName = user, Password = "other" }));
            Assert.Equal(KSAExceptionCode.Semati.NoHit_HatikvaError_360007, wrong.Code);
            // A null request gets a General code, which is separate from the Semati code used for
            // a wrong password.
            Assert.Equal(KSAExceptionCode.General.Semati_LoginRequestIsNull, (await Assert.ThrowsAsync<KSAException>(() => service.GenerateLoginToken(null))).Code);
        }

        /// <summary>
        /// The first check asks Semati. A later check for the same person and number is answered
        /// from the stored match.
        /// </summary>
        [Fact]
        public async Task MobileVerificationAsksSematiOnceAMatchIsStored()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetMobileVerificationService();
            // Gives a ten-character national ID starting with 1. The refusal test shows that this
            // form is accepted, while a "3" prefix or a five-digit value is refused.
            var nationalId = Unique("1", 9);
            var mobile = Unique("5", 8);
            // SematiStandIn.People holds the mobile in its 966 form, while the calls pass "+966"
            // and "0" forms, so all of them have to end up comparable.
            SematiStandIn.People[nationalId] = "966" + mobile;

            Assert.True((await service.MobileValidity("+966" + mobile, nationalId)).IsMatched);

            // The stored match answers without Semati.
            SematiStandIn.People.TryRemove(nationalId, out _);
            // Called with the "0" form after the person was removed, the match still holds, so the
            // stored match is found whichever prefix the caller used.
            Assert.True((await service.MobileValidity("0" + mobile, nationalId)).IsMatched);
        }

        [Fact]
        public async Task MobileVerificationRefusesBadInputAndMismatches()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetMobileVerificationService();
            var nationalId = Unique("2", 9);
            var mobile = Unique("5", 8);
            // The registered mobile differs from the one passed below, which makes the first call
            // a mismatch.
            SematiStandIn.People[nationalId] = "966500000000";

            // Local helper that runs MobileValidity, expects a KSAException and returns its code.
            async Task<Enum> Code(string phone, string id) => (await Assert.ThrowsAsync<KSAException>(() => service.MobileValidity(phone, id))).Code;
            Assert.Equal(KSAExceptionCode.Semati.MobileVerificationSematiError_1201, await Code(mobile, nationalId));
            // A recent mismatch is not asked again.
            SematiStandIn.People[nationalId] = "966" + mobile;
            // Semati now holds the matching number, yet the same error comes back, so the earlier
            // mismatch was kept and answers this call.
            Assert.Equal(KSAExceptionCode.Semati.MobileVerificationSematiError_1201, await Code(mobile, nationalId));

            // A well-formed ID starting with 1 that SematiStandIn.People doesn't hold gives
            // PersonIsNotFound rather than a mismatch.
            Assert.Equal(KSAExceptionCode.Semati.PersonIsNotFound, await Code(mobile, Unique("1", 9)));
            // An ID starting with 3 and the five-digit "12345" are both refused as
            // InvalidNationalId, unlike the unknown but well-formed ID above.
            Assert.Equal(KSAExceptionCode.Semati.InvalidNationalId, await Code(mobile, Unique("3", 9)));
            Assert.Equal(KSAExceptionCode.Semati.InvalidNationalId, await Code(mobile, "12345"));
            // A whitespace-only mobile is refused as InvalidMobileNumber, even for a person who
            // has a registered number.
            Assert.Equal(KSAExceptionCode.Semati.InvalidMobileNumber, await Code(" ", nationalId));
            // The overloads that take a client id refuse a null id as Invalid_Request, and an id
            // with no client behind it (-1 here) as Client.NotFound.
            Assert.Equal(KSAExceptionCode.General.Invalid_Request, (await Assert.ThrowsAsync<KSAException>(() => service.MobileValidity((int?)null))).Code);
            Assert.Equal(KSAExceptionCode.Client.NotFound, (await Assert.ThrowsAsync<KSAException>(() => service.MobileValidity(-1))).Code);
        }

        /// <summary>
        /// Charges and refunds move the ITGStandIn balance, and offers and postpaid eligibility are
        /// read back for a seeded number.
        /// </summary>
        [Fact]
        public async Task ITGChargesRefundsAndAnswersOffersAndEligibility()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetITGService();
            // "9665" plus eight digits always makes twelve characters, so it can never equal the
            // unseeded "9660" used below.
            var msisdn = Unique("9665", 8);
            ITGStandIn.Balances[msisdn] = 50m;
            // Offers are stored as anonymous objects with lower-case members. GetOffers turns them
            // into the OfferIds list checked below.
            ITGStandIn.Offers[msisdn] = new List<object> { new { offerId = "OF1", name = "Data 10GB", description = "10GB", price = 30m } };
            ITGStandIn.PostpaidEligible[msisdn] = true;

            Assert.Equal(200, (await service.Charge(new ChargeRequest { msisdn = msisdn, fees = 20m })).code);
            // 50 − 20 = 30, so a successful charge takes the fees straight off the balance.
            Assert.Equal(30m, ITGStandIn.Balances[msisdn]);
            // 31 is more than the 30 left, so ITG refuses with ITG230014. The balance stays at 30
            // for the refund below.
            Assert.Equal(KSAExceptionCode.ITG230014, (await Assert.ThrowsAsync<KSAException>(() => service.Charge(new ChargeRequest { msisdn = msisdn, fees = 31m }))).Code);
            // "9660" has no balance entry, and gets ITG230401 instead.
            Assert.Equal(KSAExceptionCode.ITG230401, (await Assert.ThrowsAsync<KSAException>(() => service.Charge(new ChargeRequest { msisdn = "9660", fees = 1m }))).Code);
            Assert.Equal(200, (await service.Refund(new ChargeRequest { msisdn = msisdn, fees = 20m })).code);
            // Refunding the same 20 restores 30 + 20 = 50.
            Assert.Equal(50m, ITGStandIn.Balances[msisdn]);

            Assert.Equal(new List<string> { "OF1" }, (await service.GetOffers(new GetOffersRequest { Msisdn = msisdn })).OfferIds);
            // The number was seeded as eligible in PostpaidEligible and answers code 200.
            Assert.Equal(200, (await service.CheckPostpaidEligibility(new PostpaidEligibilityRequest { msisdn = msisdn })).code);
            // Eligibility answers the refusal instead of throwing.
            Assert.Equal(405, (await service.CheckPostpaidEligibility(new PostpaidEligibilityRequest { msisdn = "9660" })).code);
        }

        /// <summary>
        /// Members are kept per audience in MemberLogic.Lists, keyed by the lower-cased email, and
        /// later calls add fields to the existing member.
        /// </summary>
        [Fact]
        public async Task MailChimpKeepsMembersPerAudienceAndUpdatesTheirFields()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetMailChimpService();
            // The mixed-case domain checks that audiences are keyed by the lower-cased email; the
            // lookups below use ToLowerInvariant.
            var email = Unique("member", 6) + "@Example.com";

            var member = await service.MemberAddOrUpdateAsync(new MemberDTO { Email = email, FirstName = "Sara", LastName = "<Ali>", Nationality = "SA" });
            // The last name is HTML-encoded before it is stored, so "<Ali>" comes back as
            // "&lt;Ali&gt;".
            Assert.Equal("&lt;Ali&gt;", member.MergeFields["LNAME"]);
            // No contact number was given, so no CONTACTNUM field is written at all, not even an
            // empty one.
            Assert.False(member.MergeFields.ContainsKey("CONTACTNUM"));

            // A SIM order writes to the "sim-order" audience and carries the address as a merge
            // field.
            await service.OrderSimAddOrUpdateAsync(new SimOrderData { Email = email, BookedNumber = "0512345678", Address = "Riyadh" });
            // Activation returns the member with the eSIM value under ESIMEMAIL and with a DOB
            // field.
            var activated = await service.ActivateSimAddOrUpdateAsync(new SimActivateData { Email = email, BookedNumber = "0512345678", eSIM = email, DateOfBirth = new DateTime(1990, 1, 2) });

            // MemberLogic.Lists is static and holds members from every test; the unique email
            // keeps this member apart.
            var lists = MemberLogic.Lists;
            // Registration fields sit in the "registration" audience and order fields in
            // "sim-order", so the same email is a separate member in each.
            Assert.Equal("Sara", lists["registration"][email.ToLowerInvariant()].MergeFields["FNAME"]);
            Assert.Equal("Riyadh", lists["sim-order"][email.ToLowerInvariant()].MergeFields["ADDRESS"]);
            Assert.Equal(email, activated.MergeFields["ESIMEMAIL"]);
            Assert.True(activated.MergeFields.ContainsKey("DOB"));

            // A failing call is logged and answers no member.
            Assert.Null(await service.MemberAddOrUpdateAsync(new MemberDTO()));
        }

        /// <summary>
        /// Adds a stored client whose phone number has a seeded ITG balance, so any service that
        /// charges this client draws from ITGStandIn.Balances. The returned client carries the Id
        /// the services are called with.
        /// </summary>
        private static async Task<Client> NewClient(IServiceProvider services, decimal balance)
        {
            var msisdn = Unique("9665", 8);
            // The balance is keyed by the same msisdn that becomes the client's PhoneNumber.
            ITGStandIn.Balances[msisdn] = balance;
            return await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), PhoneNumber = msisdn, NationalityId = Unique("1", 9) });
        }

        /// <summary>
        /// Seeds one Ding provider, product, Arabic description and account, and returns the unique
        /// provider, account and SKU. The shared "KE" region is overwritten with the same values on
        /// every call.
        /// </summary>
        private static (string Provider, string Account, string Sku) DingCatalogue()
        {
            var provider = Unique("P", 5);
            var account = Unique("2547", 8);
            var sku = Unique("SKU", 6);
            DingStandIn.Providers[provider] = new DingStandIn.Provider(provider, "KE", "Safaricom " + provider, new[] { "KE" });
            DingStandIn.Regions["KE"] = new DingStandIn.Region("KE", "Kenya", "KE");
            // With this product, a send of 20 receives 600 below (20 × 30m), and a send of 101 is
            // refused as out of range against the 100m given here.
            DingStandIn.Products[sku] = new DingStandIn.Product(sku, provider, "KE", "Mobile", "Airtime", 5m, 100m, 30m, "KES");
            // The Arabic description is keyed by SKU and language code, and it is what
            // GetAllProducts shows for ServiceLanguage.Arabic.
            DingStandIn.Descriptions[(sku, "ar")] = "رصيد " + sku;
            // Mapping the account to the provider lets Lookup and SendTransfer resolve the number.
            // The unmapped "2540" in the refusal test is refused.
            DingStandIn.Accounts[account] = provider;
            return (provider, account, sku);
        }

        [Fact]
        public async Task DingLooksUpAndSendsAChargedTransferAndRefundsItWhenItFails()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetDingInternationalTransferService();
            var (provider, account, sku) = DingCatalogue();

            var lookup = await service.Lookup(account);
            Assert.Equal("KE", lookup.CountryIso);
            Assert.Equal(provider, lookup.ProviderCodes.Single());
            Assert.Equal("Safaricom " + provider, (await service.GetProviders(provider, null)).Providers.Single().Name);
            Assert.Contains(await service.GetRegions("KE"), r => r.RegionName == "Kenya");
            Assert.Equal("رصيد " + sku, (await service.GetAllProducts(account, "KE", null, null, ServiceLanguage.Arabic)).Products.Single().DisplayText);
            // For English, the voucher's DisplayText is "Airtime", the product field seeded above;
            // the Arabic product listing used the seeded description instead.
            Assert.Equal("Airtime", (await service.GetVouchersList("KE", provider, ServiceLanguage.English)).Vouchers.Single().DisplayText);

            var client = await NewClient(scope.ServiceProvider, 50m);
            // The client is found by id, and the send value is charged to the ITG balance of the
            // client's phone number.
            var sent = await service.SendTransfer(new CreateTransactionRequestDto { SkuCode = sku, AccountNumber = account, SendValue = 20m }, client.Id, ServiceLanguage.English);
            // 20 × 30m gives the 600 received.
            Assert.Equal(600m, sent.ReceiveValue);
            // 50 − 20 leaves 30 on ITG after the send.
            Assert.Equal(30m, ITGStandIn.Balances[client.PhoneNumber]);
            // A transfer that has just been sent reads back as Submitted.
            Assert.Equal(DingTransactionStatus.Submitted, await service.CheckTransactionStatus(sent.TransactionId));

            // A transfer Ding reports failed is refunded once.
            DingStandIn.Transfers[sent.DistributorRef].ProcessingState = "Failed";
            // The state is set in DingStandIn.Transfers under the DistributorRef returned by the
            // send. The status check reads it there and reports Failed.
            Assert.Equal(DingTransactionStatus.Failed, await service.CheckTransactionStatus(sent.TransactionId));
            // A second check still reports Failed, but must not refund again.
            Assert.Equal(DingTransactionStatus.Failed, await service.CheckTransactionStatus(sent.TransactionId));
            // 30 + 20 = 50 means exactly one refund; a second refund would have given 70.
            Assert.Equal(50m, ITGStandIn.Balances[client.PhoneNumber]);

            // A transfer stored as failed, as when Ding answers the send with Failed, is refunded when checked.
            var failed = await service.SendTransfer(new CreateTransactionRequestDto { SkuCode = sku, AccountNumber = account, SendValue = 20m }, client.Id, ServiceLanguage.English);
            // The second transfer again charges 20, leaving 30, before it is marked failed both in
            // Ding's table and locally.
            DingStandIn.Transfers[failed.DistributorRef].ProcessingState = "Failed";
            var transfers = scope.ServiceProvider.GetDingInternatationalTransferRepository();
            // The repository's Find takes an int, hence the cast of TransactionId.
            var stored = await transfers.Find((int)failed.TransactionId);
            stored.Status = DingTransactionStatus.Failed;
            // Saving Failed locally means the stored status is already final when the check runs.
            await transfers.Update(stored);
            Assert.Equal(DingTransactionStatus.Failed, await service.CheckTransactionStatus(failed.TransactionId));
            // The balance is back at 50 from 30, so a refund also runs for a transfer that was
            // already stored as Failed.
            Assert.Equal(50m, ITGStandIn.Balances[client.PhoneNumber]);
        }

        /// <summary>
        /// Each refusal is compared by code, and the balance is checked where a refusal must not
        /// have charged anything.
        /// </summary>
        [Fact]
        public async Task DingRefusalsAreMappedAndARefusedTransferIsRefunded()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetDingInternationalTransferService();
            var (_, account, sku) = DingCatalogue();
            // 500 covers every send below, so the only balance refusal comes from the poor client.
            var client = await NewClient(scope.ServiceProvider, 500m);

            // Local helper that returns the KSAException code of a failing call.
            async Task<Enum> Code(Func<Task> call) => (await Assert.ThrowsAsync<KSAException>(call)).Code;
            // 101 is above the product's 100m maximum.
            Assert.Equal(KSAExceptionCode.Ding.Out_OF_Range_Amount, await Code(() => service.SendTransfer(new CreateTransactionRequestDto { SkuCode = sku, AccountNumber = account, SendValue = 101m }, client.Id, ServiceLanguage.English)));
            // The out-of-range send left 500 untouched, so it was refused without a charge.
            Assert.Equal(500m, ITGStandIn.Balances[client.PhoneNumber]);
            // "2540" maps to no provider, so SendTransfer refuses it with
            // Invalid_Request_Exception, and so does Lookup.
            Assert.Equal(KSAExceptionCode.Ding.Invalid_Request_Exception, await Code(() => service.SendTransfer(new CreateTransactionRequestDto { SkuCode = sku, AccountNumber = "2540", SendValue = 10m }, client.Id, ServiceLanguage.English)));
            Assert.Equal(KSAExceptionCode.Ding.Invalid_Request_Exception, await Code(() => service.Lookup("2540")));
            // Client id -1 matches no client.
            Assert.Equal(KSAExceptionCode.Client.NotFound, await Code(() => service.SendTransfer(new CreateTransactionRequestDto { SkuCode = sku, AccountNumber = account, SendValue = 10m }, -1, ServiceLanguage.English)));
            // No stored transfer has id -1.
            Assert.Equal(KSAExceptionCode.Ding.Transaction_Not_Found, await Code(() => service.CheckTransactionStatus(-1)));
            // Too little balance: ITG refuses the charge and nothing is sent.
            var poor = await NewClient(scope.ServiceProvider, 1m);
            // 10 against a balance of 1: the caller gets ITG's own code ITG230014, not a Ding
            // code.
            Assert.Equal(KSAExceptionCode.ITG230014, await Code(() => service.SendTransfer(new CreateTransactionRequestDto { SkuCode = sku, AccountNumber = account, SendValue = 10m }, poor.Id, ServiceLanguage.English)));
        }

        /// <summary>
        /// Events reach Adjust only once device data is set. A pending event waits for its order id
        /// and is sent only once.
        /// </summary>
        [Fact]
        public async Task AdjustSendsEventsWithTheDeviceDataAndKeepsPendingOnesUntilSubmitted()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetAdjustService();
            // A random client id, so this test's stored events can be told apart from others in
            // the shared repository.
            var clientId = Random.Shared.Next(1_000_000, int.MaxValue);
            var msisdn = Unique("5", 8);
            // Finds the most recent event in AdjustStandIn.Events whose fields contain the given
            // device id, so each check reads the event this test just sent.
            AdjustStandIn.Event Sent(string device) => AdjustStandIn.Events.Last(e => e.Fields.ContainsValue(device));

            // Without device data an event is only kept.
            Assert.False(await service.SubmitEvent(new AdjustEventParameters(AdjustEvent.Signup, PaymentType.Prepaid, false, clientId, 0, null, msisdn)));
            // Tracking data is kept on this service instance, so every later submit through it
            // carries the IDFA and IDFV; the IDFV is sent in the idfv field.
            service.SetAdjustEventsTrackingData(DeviceType.IOS, "IDFA-" + msisdn, "IDFV-" + msisdn);
            Assert.True(await service.SubmitEvent(new AdjustEventParameters(AdjustEvent.Purchase, PaymentType.Prepaid, true, clientId, 7, true, msisdn, 99.5f)));
            var sent = Sent("IDFA-" + msisdn);
            // The purchase goes to the "event" path with token "Purchase". Revenue 99.5 is sent as
            // the text "99.5" with currency SAR.
            Assert.Equal(("event", "Purchase", "99.5", "SAR"), (sent.Path, sent.Fields["event_token"], sent.Fields["revenue"], sent.Fields["currency"]));
            // callback_params is a JSON string, so the test looks for the serialized order_id
            // pair, with the order id 7 quoted as a string.
            Assert.Contains("\"order_id\":\"7\"", sent.Fields["callback_params"]);
            Assert.Equal("IDFV-" + msisdn, sent.Fields["idfv"]);
            // Recharge events use their own parameter type. Their callback_params carry msisdn and
            // client_id, as the next two checks show.
            Assert.True(await service.SubmitEvent(new AdjustEventRechargeParameters(AdjustEvent.RECHARGE_SUCCESSFUL, PaymentMethod.SharedVoucher, clientId, 5, RechargeType.FIXED, RechargeParty.SELF, msisdn, 20f)));
            Assert.Contains($"\"msisdn\":\"{msisdn}\"", Sent("IDFA-" + msisdn).Fields["callback_params"]);
            Assert.Contains($"\"client_id\":\"{clientId}\"", Sent("IDFA-" + msisdn).Fields["callback_params"]);
            // Besides being sent, the event is stored with its client id, its event name as text
            // and its msisdn.
            Assert.Contains(await scope.ServiceProvider.GetAdjustEventRepository().GetAll(), e => e.ClientId == clientId && e.Event == "RECHARGE_SUCCESSFUL" && e.Msisdn == msisdn);

            // Deep-link events go through SubmitDREvent to the "dr/event" path instead of "event".
            Assert.True(await service.SubmitDREvent(new AdjustEventDeepLinkingParameters(AdjustEvent.DeepLinking, clientId, msisdn, "plans", "app://plans")));
            Assert.Equal("dr/event", Sent("IDFA-" + msisdn).Path);
            // An add-on purchase is built from the plan grid view, and its OfferingId appears in
            // callback_params.
            Assert.True(await service.SubmitAddOnPlanEvent(new SecondaryPlanGridView { OfferingId = "ADD1", OfferingName = "Data 5GB", PlanType = PlanType.SecondaryPlan, Price = 25m }, clientId, msisdn));
            Assert.Contains("\"offering_id\":\"ADD1\"", Sent("IDFA-" + msisdn).Fields["callback_params"]);

            // A pending event waits for its order and is sent once.
            Assert.True(await service.CreatePendingEvent(new AdjustEventParameters(AdjustEvent.ActivationSuccessful, PaymentType.Prepaid, false, clientId, 8, false, msisdn)));
            // Creating the pending activation already sends a PurchaseBundlePackAddOn event, while
            // ActivationSuccessful itself is held back.
            Assert.Equal("PurchaseBundlePackAddOn", Sent("IDFA-" + msisdn).Fields["event_token"]);
            // Order id 9 doesn't match the pending event's 8, so nothing is sent and the call
            // returns false.
            Assert.False(await service.SubmitPendingEvent(AdjustEvent.ActivationSuccessful, clientId, msisdn, 9));
            // With the matching order id, the held event goes out as ActivationSuccessful.
            Assert.True(await service.SubmitPendingEvent(AdjustEvent.ActivationSuccessful, clientId, msisdn, 8));
            Assert.Equal("ActivationSuccessful", Sent("IDFA-" + msisdn).Fields["event_token"]);
            // A second submit for the same order finds nothing pending and returns false.
            Assert.False(await service.SubmitPendingEvent(AdjustEvent.ActivationSuccessful, clientId, msisdn, 8));
        }

        /// <summary>
        /// An event that couldn't reach Adjust is listed for callback, and EventsCallback resends
        /// it.
        /// </summary>
        [Fact]
        public async Task AdjustListsKeptEventsAndCallsBackTheOnesAdjustMissed()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetAdjustService();
            var clientId = Random.Shared.Next(1_000_000, int.MaxValue);
            var device = Unique("GAID", 8);
            // The window spans one minute either side of now and asks for up to 1000 Login events,
            // so this test's event is on the single page read.
            var window = new AdjustEventsParameters { From = DateTime.Now.AddMinutes(-1), To = DateTime.Now.AddMinutes(1), AdjustToken = "Login", PerPage = 1000 };
            // Lists the window and picks this client's event. Single fails if the failed submit
            // was stored twice or not at all.
            async Task<AdjustEventDto> Listed() => (await service.GetAllEvents(window)).Data.Single(e => e.ClientId == clientId);

            // An Android device id with no IDFV; the id is later sent as gps_adid.
            service.SetAdjustEventsTrackingData(DeviceType.Android, device, null);
            // Unavailable is static, so finally resets it even if the assert throws. Otherwise
            // other tests would find the service down.
            AdjustStandIn.Unavailable = true;
            try
            {
                // The submit returns false, but the event is still kept.
                Assert.False(await service.SubmitEvent(new AdjustEventParameters(AdjustEvent.Login, PaymentType.Postpaid, false, clientId, 0, null, "500000000")));
            }
            finally
            {
                AdjustStandIn.Unavailable = false;
            }
            // The kept event is flagged "Callback", has its token, and isn't yet submitted.
            Assert.Equal(("Callback", true, false), ((await Listed()).Action, (await Listed()).HasToken, (await Listed()).IsSubmitted));

            // Resends kept Login events from the same window.
            await service.EventsCallback(new AdjustEventCallbackRequest { AdjustToken = "Login", From = window.From, To = window.To });
            // Single shows that only the callback's send reached AdjustStandIn.Events for this
            // device; the unavailable attempt recorded none.
            Assert.Equal("Login", AdjustStandIn.Events.Single(e => e.Fields.GetValueOrDefault("gps_adid") == device).Fields["event_token"]);
            // After the resend, the action clears to "None" and the event is marked submitted.
            Assert.Equal(("None", true), ((await Listed()).Action, (await Listed()).IsSubmitted));
        }

        /// <summary>
        /// Seeds a person in SematiStandIn.Persons. Returns an unsaved client pointing at that
        /// person, plus a nationality whose SematiNationalityId equals the person's
        /// NationalityCode. The refusal test shows that a nationality with a different id is not
        /// supported.
        /// </summary>
        private static (Client Client, Nationality Nationality) SematiPerson()
        {
            var personId = Unique("1", 9);
            SematiStandIn.Persons[personId] = new SematiStandIn.Person { NationalityCode = 113, First = "سارة", TrFirst = "Sara", Gender = "Female", Birthdate = "1990-01-02" };
            // The client isn't stored; Id 1 exists only on the object passed to the service.
            return (new Client { Id = 1, NationalityId = personId, NationalityType = 1 }, new Nationality { Id = 1, SematiNationalityId = 113 });
        }

        /// <summary>
        /// A number is registered to the person, gets a second SIM, loses one, and is cancelled,
        /// with each step visible in SematiStandIn.Lines.
        /// </summary>
        [Fact]
        public async Task SematiIndividualRegistersNumbersAndSimsToThePerson()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetIndividualSematiService();
            var (client, nationality) = SematiPerson();
            var msisdn = Unique("5", 8);
            // The MSISDN is given in its "0" form, yet the line is found under the 966 form, so
            // the service converts it before registering.
            var request = new QueryNewMobileNumberModel { MSISDN = "0" + msisdn, SubscriptionType = PaymentType.Postpaid, SimList = new List<SimInfo> { new SimInfo(null, "8966001", false) } };

            var response = await service.CheckIfAbleToGetNewNumber(request, nationality, client, new OtoOrder(), ServiceLanguage.English);
            // The person's names come back in both scripts, together with the birthdate, as
            // seeded.
            Assert.Equal(("Sara", "سارة", "1990-01-02"), (response.Person.TrFirst, response.Person.First, response.Person.Birthdate));
            // line is read only once. The later checks on its Iccids rely on the service changing
            // this same entry in place.
            var line = SematiStandIn.Lines["966" + msisdn];
            // The request's PaymentType.Postpaid is stored as the int value of
            // SubscriptionType.Postpaid.
            Assert.Equal((int)SubscriptionType.Postpaid, line.SubscriptionType);
            // A number is registered once, whether new or ported.
            Assert.Equal(KSAExceptionCode.Semati.NotEligible, (await Assert.ThrowsAsync<KSAException>(() => service.CheckIfAbleToTransferNumber(request, nationality, client, new OtoOrder(), ServiceLanguage.English))).Code);

            // A bare MSISDN reaches the same line, and the new SIM is appended after the first
            // one.
            await service.RequestNewSIM(new RequestNewSimModel { MSISDN = msisdn, SimList = new List<SimInfo> { new SimInfo(null, "8966002", true) } }, nationality, client, new OtoOrder(), ServiceLanguage.English);
            Assert.Equal(new[] { "8966001", "8966002" }, line.Iccids);
            // Terminating with ICCID 8966002 removes only that SIM and keeps the line.
            await service.TerminateLine(new BaseIndividualServiceRequestModel { MSISDN = msisdn, SimList = new List<SimInfo> { new SimInfo { ICCID = "8966002" } } }, new OtoOrder(), nationality, client);
            Assert.Equal(new[] { "8966001" }, line.Iccids);
            // Cancelling removes the whole line from the table.
            await service.CancelMobileNumber(new BaseIndividualServiceRequestModel { MSISDN = msisdn }, nationality, client);
            Assert.False(SematiStandIn.Lines.ContainsKey("966" + msisdn));
        }

        /// <summary>
        /// Covers the codes for missing or mismatched inputs, the per-person number limit, and how
        /// a number's type is detected.
        /// </summary>
        [Fact]
        public async Task SematiIndividualRefusalsAndNumberTypes()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetIndividualSematiService();
            var (client, nationality) = SematiPerson();
            // Each call builds a new prepaid request with a fresh bare number, so no refusal comes
            // from an earlier registration.
            QueryNewMobileNumberModel Number() => new QueryNewMobileNumberModel { MSISDN = Unique("5", 8), SubscriptionType = PaymentType.Prepaid };
            async Task<Enum> Code(Func<Task> call) => (await Assert.ThrowsAsync<KSAException>(call)).Code;

            // The client's national ID isn't in SematiStandIn.Persons.
            Assert.Equal(KSAExceptionCode.Semati.SemattiIndividualrNotFoundException, await Code(() => service.CheckIfAbleToGetNewNumber(Number(), nationality, new Client { NationalityId = Unique("1", 9) }, null, ServiceLanguage.English)));
            // SematiNationalityId 1 doesn't match the person's code.
            Assert.Equal(KSAExceptionCode.Semati.Semati_Nationality_Is_Not_Supported, await Code(() => service.CheckIfAbleToGetNewNumber(Number(), new Nationality { SematiNationalityId = 1 }, client, null, ServiceLanguage.English)));
            // Cancelling a number that was never registered is NotEligible.
            Assert.Equal(KSAExceptionCode.Semati.NotEligible, await Code(() => service.CancelMobileNumber(Number(), nationality, client)));
            // A null client, a null nationality and a request without an MSISDN each have their
            // own code.
            Assert.Equal(KSAExceptionCode.Client.NotFound, await Code(() => service.CancelMobileNumber(Number(), nationality, null)));
            Assert.Equal(KSAExceptionCode.Client.NationalityNull, await Code(() => service.CancelMobileNumber(Number(), null, client)));
            Assert.Equal(KSAExceptionCode.General.Invalid_Request, await Code(() => service.CancelMobileNumber(new BaseIndividualServiceRequestModel(), nationality, client)));

            // The person's number limit.
            SematiStandIn.NumbersPerPerson = 1;
            // NumbersPerPerson is static, so finally puts it back to 20 for the other tests that
            // share SematiStandIn.
            try
            {
                // With a limit of one, the first new number still fits.
                await service.CheckIfAbleToGetNewNumber(Number(), nationality, client, null, ServiceLanguage.English);
                // A second number, here by transfer, goes over the limit and is NotEligible.
                Assert.Equal(KSAExceptionCode.Semati.NotEligible, await Code(() => service.CheckIfAbleToTransferNumber(Number(), nationality, client, null, ServiceLanguage.English)));
            }
            finally
            {
                SematiStandIn.NumbersPerPerson = 20;
            }

            // The four checks use 966-prefixed, 0-prefixed and bare numbers, so the type is found
            // in every form the service accepts.
            Assert.Equal(IndividualServiceMsisdnType.Corporate, service.GetMsisdnType("966599012345"));
            Assert.Equal(IndividualServiceMsisdnType.PostpaidData, service.GetMsisdnType("0598012345"));
            Assert.Equal(IndividualServiceMsisdnType.Postpaid, service.GetMsisdnType("597012345"));
            Assert.Equal(IndividualServiceMsisdnType.Prepaid, service.GetMsisdnType("550012345"));
        }

        /// <summary>
        /// Adds a stored nationality and a client of it. With known set, it also registers the
        /// client's national ID in SematiStandIn.People so Semati knows the person.
        /// </summary>
        private static async Task<Client> EligibilityClient(IServiceProvider services, bool known)
        {
            var nationality = await services.GetNationalityRepository().Add(new Nationality { NameEN = "Jordanian", SematiNationalityId = 106 });
            // The nationality list is cached under this key. Removing it makes the eligibility
            // service load the list again and see the row just added.
            services.GetRequiredService<IMemoryCache>().Remove("Nationality:get-all#");
            // The client has NationalityType 2, a national ID starting with 2, and points at the
            // new nationality's Id.
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), Nationality = nationality.Id, NationalityId = Unique("2", 9), NationalityType = 2 });
            if (known)
            {
                SematiStandIn.People[client.NationalityId] = Unique("9665", 8);
            }
            return client;
        }

        /// <summary>
        /// A known person is eligible, and the result is saved on the client row.
        /// </summary>
        [Fact]
        public async Task EligibilityAsksSematiAndKeepsTheAnswerOnTheClient()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var service = services.GetRequiredService<TorroRex.Services.Services.Contracts.Semati.IEligibilityService>();
            var client = await EligibilityClient(services, true);

            var answer = await service.CheckEligibility(new CheckEligibilityServiceRequestModel { ActionType = ActionType.New, SubscriptionType = PaymentType.Prepaid }, client.Id);
            Assert.True(answer.IsEligible);
            Assert.Equal(PaymentType.Prepaid, answer.SubscriptionType);
            // Reading the client back shows Eligibility.Semati saved for a prepaid answer.
            Assert.Equal(Eligibility.Semati, (await services.GetClientRepository().Find(client.Id)).Eligibility);
        }

        [Fact]
        public async Task EligibilityFallsBackToPrepaidAndRecordsRefusals()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var service = services.GetRequiredService<TorroRex.Services.Services.Contracts.Semati.IEligibilityService>();
            var clients = services.GetClientRepository();
            // Builds a New request for the given payment type.
            CheckEligibilityServiceRequestModel Request(PaymentType type) => new CheckEligibilityServiceRequestModel { ActionType = ActionType.New, SubscriptionType = type };
            async Task<Enum> Code(Func<Task> call) => (await Assert.ThrowsAsync<KSAException>(call)).Code;

            // Postpaid asks for the default (Saudi) nationality, which the database ships, first.
            var both = await EligibilityClient(services, true);
            // A known person asking for postpaid gets postpaid.
            Assert.Equal(PaymentType.Postpaid, (await service.CheckEligibility(Request(PaymentType.Postpaid), both.Id)).SubscriptionType);
            // After a postpaid answer the client is saved as Both.
            Assert.Equal(Eligibility.Both, (await clients.Find(both.Id)).Eligibility);

            // Refused postpaid is asked again as prepaid.
            var prepaidOnly = await EligibilityClient(services, true);
            // PrepaidOnly makes SematiStandIn refuse postpaid for this person.
            SematiStandIn.PrepaidOnly[prepaidOnly.NationalityId] = true;
            var answer = await service.CheckEligibility(Request(PaymentType.Postpaid), prepaidOnly.Id);
            // The postpaid refusal is asked again as prepaid, and the call answers eligible
            // prepaid instead of throwing.
            Assert.Equal((true, PaymentType.Prepaid), (answer.IsEligible, answer.SubscriptionType));

            var unknown = await EligibilityClient(services, false);
            // Eligibility is set to Semati first, so the refusal visibly overwrites it.
            unknown.Eligibility = Eligibility.Semati;
            await clients.Update(unknown);
            Assert.Equal(KSAExceptionCode.Semati.NotEligible, await Code(() => service.CheckEligibility(Request(PaymentType.Prepaid), unknown.Id)));
            // The refusal resets the stored eligibility to None.
            Assert.Equal(Eligibility.None, (await clients.Find(unknown.Id)).Eligibility);

            // Nationality -1 matches no nationality row.
            var stateless = await clients.Add(new Client { Guid = Guid.NewGuid(), Nationality = -1, NationalityId = Unique("2", 9) });
            Assert.Equal(KSAExceptionCode.Client.NationalityNull, await Code(() => service.CheckEligibility(Request(PaymentType.Prepaid), stateless.Id)));
            // The overload without a client id refuses with Client.Null.
            Assert.Equal(KSAExceptionCode.Client.Null, await Code(() => service.CheckEligibility(Request(PaymentType.Prepaid))));
            // A null request is refused as EligibilityNull, even for an existing client.
            Assert.Equal(KSAExceptionCode.General.EligibilityNull, await Code(() => service.CheckEligibility(null, unknown.Id)));

            var foreign = await EligibilityClient(services, true);
            // The person's NationalityCode 118 differs from the 106 on the client's nationality,
            // which gives InvalidNationality.
            SematiStandIn.Persons[foreign.NationalityId] = new SematiStandIn.Person { NationalityCode = 118 };
            Assert.Equal(KSAExceptionCode.Semati.InvalidNationality, await Code(() => service.CheckEligibility(Request(PaymentType.Prepaid), foreign.Id)));

            // Preproduction may skip Semati; maintenance refuses before anything.
            var settings = services.GetRequiredService<ConfigurationSettings>();
            // The settings object is shared through the fixture, so finally restores Development
            // with the bypass and maintenance mode both off.
            try
            {
                // Both the Preproduction environment and the bypass flag are set for the bypass
                // case.
                settings.General.Environment = "Preproduction";
                settings.DisabledServices.BypassSematiEligibilityCheck = true;
                // An unknown person, so only the bypass can make this client eligible.
                var bypassed = await EligibilityClient(services, false);
                Assert.Equal(PaymentType.Postpaid, (await service.CheckEligibility(Request(PaymentType.Postpaid), bypassed.Id)).SubscriptionType);
                // A bypassed postpaid answer is saved as Both, just as a Semati postpaid answer
                // is.
                Assert.Equal(Eligibility.Both, (await clients.Find(bypassed.Id)).Eligibility);
                settings.General.EnableMaintenaceModeForActivation = true;
                // Maintenance mode refuses the call even with the bypass on.
                Assert.Equal(KSAExceptionCode.Semati.MaintenanceMode, await Code(() => service.CheckEligibility(Request(PaymentType.Prepaid), bypassed.Id)));
            }
            finally
            {
                settings.General.Environment = "Development";
                settings.DisabledServices.BypassSematiEligibilityCheck = false;
                settings.General.EnableMaintenaceModeForActivation = false;
            }

            // Gifts, and changes for visitors and pilgrims, need no client.
            Assert.True((await service.CheckEligibility(new CheckEligibilityServiceRequestModel { ActionType = ActionType.Gift })).IsEligible);
            // A visitor's change needs no client and answers prepaid.
            var visitor = await service.CheckEligibility(new CheckEligibilityServiceRequestModel { ActionType = ActionType.Change, PersonTypeId = (int)AbsherPersonType.Visitor });
            Assert.Equal((true, PaymentType.Prepaid), (visitor.IsEligible, visitor.SubscriptionType));
        }

        /// <summary>
        /// Ads consent is stored per number, found from any form of the number, and every call to
        /// T2 is logged.
        /// </summary>
        [Fact]
        public async Task T2KeepsTheAdsConsentAndLogsEachCall()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetT2Service();
            var number = Unique("5", 8);

            // A number with no stored consent reads as disabled.
            Assert.False((await service.CheckEnableAds("0" + number)).IsEnabled);
            // Enabling with "+966" stores the consent under the 966 form in T2StandIn.Registry.
            Assert.True((await service.EnableAds(new EnableAdsRequest { PhoneNumber = "+966" + number, Allow = true }, 1)).IsEnabled);
            Assert.True(T2StandIn.Registry["966" + number]);
            // A bare number finds the same consent.
            Assert.True((await service.CheckEnableAds(number)).IsEnabled);
            // Allow = false withdraws the consent.
            await service.EnableAds(new EnableAdsRequest { PhoneNumber = number, Allow = false }, 1);
            Assert.False((await service.CheckEnableAds(number)).IsEnabled);

            // && binds tighter than ||, so this takes T2 entries whose URL holds the number, plus
            // any entry whose request body holds it. Request?.Contains(...) == true skips entries
            // with a null body.
            var log = (await scope.ServiceProvider.GetRequiredService<IOutgoingLogEntryRepository>().GetAll()).Where(l => l.ThirdParty == "T2" && l.RequestUrl.Contains(number) || l.Request?.Contains(number) == true).ToList();
            // Three checks and two enables make five calls, each logged once.
            Assert.Equal(5, log.Count);
            // No logged call is marked as failed.
            Assert.All(log, l => Assert.False(l.IsFail));
        }

        /// <summary>
        /// Creates a customer, finds it from different number forms, deactivates, activates and
        /// updates it.
        /// </summary>
        [Fact]
        public async Task PrirenoCustomersAreCreatedCheckedDeactivatedActivatedAndUpdated()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRequiredService<IAlhilaService>();
            var number = Unique("5", 8);
            // Offering "RBM160", and the phone in its 966 form.
            var request = new CreateCustomerRequest { Name = "Sara Ali", ArabicName = "سارة علي", Email = "sara@example.com", Phone = "966" + number, OfferingName = "RBM160" };

            var created = await service.Create(request);
            // Create returns a positive customer id.
            Assert.True(created.CustomerId > 0);
            // Any form of the number finds the customer.
            Assert.Equal(("active", created.CustomerId.Value), ((await service.Check("+966" + number)).Status, (await service.Check(number)).CustomerId));
            await service.Deactivate(request);
            // Deactivate sets the status to "inactive".
            Assert.Equal("inactive", (await service.Check(number)).Status);
            await service.Activate(request);
            request.OfferingName = "RBM300";
            // Update with a new offering keeps the same customer id.
            Assert.Equal(created.CustomerId, (await service.Update(request)).CustomerId);
            // The customer is active again after Activate, and holds the new offering.
            Assert.Equal(("active", "RBM300"), (PrirenoStandIn.Customers["966" + number].Status, PrirenoStandIn.Customers["966" + number].OfferingName));
            // An unknown number comes back with status "not_found" instead of an exception.
            Assert.Equal("not_found", (await service.Check(Unique("5", 8))).Status);
        }

        [Fact]
        public async Task PrirenoBlueCustomersFollowTheirPlanAndAreLogged()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var service = services.GetRequiredService<IAlhilaService>();
            var logs = services.GetRequiredService<IPrirenoCustomerLogRepository>();
            // Both plans are Blue. Their prices 300 and 160 appear below as the offering names
            // RBM300 and RBM160.
            var blue = await services.GetPrimaryPlanRepository().Add(new PrimaryPlan { OfferingId = Unique("88", 6), IsBlue = true, Price = 300 });
            var other = await services.GetPrimaryPlanRepository().Add(new PrimaryPlan { OfferingId = Unique("89", 6), IsBlue = true, Price = 160 });
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), FirstName = "Sara", LastName = "Ali", FirstNameAR = "سارة", LastNameAR = "علي", Email = "sara@example.com" });
            // Reads the logs of one msisdn in Id order, so they follow the order of the calls.
            async Task<List<PrirenoCustomerLog>> Logged(string msisdn) => (await logs.GetAll()).Where(l => l.Msisdn == msisdn).OrderBy(l => l.Id).ToList();

            // A Blue order registers its customer.
            var ordered = "966" + Unique("5", 8);
            await service.CreateBlueCustomer(new CreateSaleOrderRequest
            {
                Customer = new CreateSaleOrderRequest.SaleCustomer { Name = new CreateSaleOrderRequest.PersonName { FirstName = "Sara", LastName = "Ali" }, Contact = new CreateSaleOrderRequest.SaleContact { Email = "sara@example.com" } },
                OrderItem = new CreateSaleOrderRequest.SaleOrderItem { Subscriber = new CreateSaleOrderRequest.SaleSubscriber { Information = new CreateSaleOrderRequest.SubscriberInformation { ServiceNum = ordered } } }
            }, blue, client.Id);
            // Assert.Single checks that the order produced exactly one log.
            var registered = Assert.Single(await Logged(ordered));
            // The order registers the customer as an automatic, active Add, whose external id is
            // the customer created in PrirenoStandIn.Customers.
            Assert.Equal((PrirenoActionType.Add, PrirenoRegisterType.Automatic, true, PrirenoStandIn.Customers[ordered].CustomerId), (registered.ActionType, registered.RegisterType, registered.IsActive, registered.ExternalId));
            Assert.Equal("RBM300", PrirenoStandIn.Customers[ordered].OfferingName);

            // A line that moves to, between and off Blue plans.
            var number = Unique("5", 8);
            // The line is set up in HuaweiStandIn.Store with its own customer, and the 160 plan as
            // its primary offering.
            var subscriber = HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = number, CustId = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = "Sara", LastName = "Ali", IdType = "1", IdNum = Guid.NewGuid().ToString("N") }).CustId, ICCID = "8996601" + number, PrimaryOfferingId = other.OfferingId });
            subscriber.Offerings.Add(new HuaweiOffering { OfferingId = other.OfferingId, Primary = true, PurchaseSeq = 1 });
            var msisdn = "966" + number;
            // Adding with the 160 plan creates the customer with offering RBM160.
            await service.ChangeBlueCustomer(msisdn, other.OfferingId, null, client.Id, PrirenoActionType.Add);
            Assert.Equal(("Sara   Ali", "RBM160"), (PrirenoStandIn.Customers[msisdn].Name, PrirenoStandIn.Customers[msisdn].OfferingName));
            // Change passes the new offering id and then the old one; the old one is logged as
            // OldOfferId.
            await service.ChangeBlueCustomer(msisdn, blue.OfferingId, other.OfferingId, client.Id, PrirenoActionType.Change);
            Assert.Equal("RBM300", PrirenoStandIn.Customers[msisdn].OfferingName);
            // Remove deactivates the customer.
            await service.ChangeBlueCustomer(msisdn, blue.OfferingId, null, client.Id, PrirenoActionType.Remove);
            Assert.Equal("inactive", PrirenoStandIn.Customers[msisdn].Status);
            // An inactive customer is neither removed nor changed again.
            await service.ChangeBlueCustomer(msisdn, blue.OfferingId, null, client.Id, PrirenoActionType.Remove);

            // Three logs rather than four show that the repeated Remove wrote nothing.
            var changes = await Logged(msisdn);
            Assert.Equal(new[] { PrirenoActionType.Add, PrirenoActionType.Change, PrirenoActionType.Remove }, changes.Select(l => l.ActionType));
            // The Remove log records IsActive as false.
            Assert.Equal(new[] { true, true, false }, changes.Select(l => l.IsActive));
            Assert.Equal(other.OfferingId, changes[1].OldOfferId);
            // Changes made through ChangeBlueCustomer are logged as Manual, and all point at the
            // same external customer.
            Assert.All(changes, l => Assert.Equal((PrirenoRegisterType.Manual, PrirenoStandIn.Customers[msisdn].CustomerId), (l.RegisterType, l.ExternalId)));

            // A client id of -1 is refused as ClientNotFound.
            Assert.Equal(KSAExceptionCode.Client.ClientNotFound, (await Assert.ThrowsAsync<KSAException>(() => service.ChangeBlueCustomer(msisdn, blue.OfferingId, null, -1, PrirenoActionType.Change))).Code);
        }
    

        /// <summary>
        /// Availability depends on how far Allocation exceeds Bookings.Count, and on whether the
        /// number already holds a ticket.
        /// </summary>
        [Fact]
        public async Task WbkGivesAFreeTicketOncePerNumberWhileTicketsRemain()
        {
            using var scope = _fixture.Scope();
            var wbk = scope.ServiceProvider.GetRequiredService<IWBKService>();
            var msisdn = Unique("5", 8);
            // Allocation is set relative to Bookings.Count, which other tests may have grown, so
            // only the margin matters. For example, 4 bookings and an Allocation of 15 give a
            // margin of 11, which answers available.
            WBKStandIn.Allocation = WBKStandIn.Bookings.Count + 11;
            Assert.True((await wbk.GetAvailableEvent(msisdn)).IsAvailable);

            // The booking is for one ticket.
            var booked = await wbk.FreeTickets(new Entities.API.Models.WBK.BookingTicketRequest { Email = msisdn + "@example.com", Name = "Sara", Msisdn = msisdn }, 7, 3);
            Assert.Equal("success", booked.status);
            Assert.Contains(WBKStandIn.Bookings, b => b.Phone == msisdn && b.Quantity == 1);
            WBKStandIn.Allocation = WBKStandIn.Bookings.Count + 20;
            // This number already holds a ticket, so even a margin of 20 answers unavailable.
            Assert.False((await wbk.GetAvailableEvent(msisdn)).IsAvailable);
            // A new number with the same margin is available.
            Assert.True((await wbk.GetAvailableEvent(Unique("5", 8))).IsAvailable);
            WBKStandIn.Allocation = WBKStandIn.Bookings.Count + 10;
            // A margin of 10 is unavailable even for a new number, where 11 was available: more
            // than 10 tickets must remain.
            Assert.False((await wbk.GetAvailableEvent(Unique("5", 8))).IsAvailable);
        }
    

        /// <summary>
        /// A top-up is created, then confirmed, and charged to the client's ITG balance.
        /// </summary>
        [Fact]
        public async Task DToneTopUpIsCreatedAgainstTheBalanceThenChargedAndConfirmed()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            // Puts the SAR-to-points factor at 10000 before the service reads it.
            await PlansTests.EnsureSetting(services, SettingsType.Huawei_Sar_To_Huawei_Point_Conversion_Factor, "10000");
            var number = Unique("5", 8);
            var customer = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = "Sara", LastName = "Ali", IdType = "1", IdNum = Guid.NewGuid().ToString("N") });
            // The subscriber has a balance of 500000 and a primary offering.
            HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = number, CustId = customer.CustId, ICCID = "8996603" + number, Balance = 500000 }).Offerings.Add(new HuaweiOffering { OfferingId = "1001", Primary = true, PurchaseSeq = 1 });
            var clientId = (await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), PhoneNumber = number })).Id;
            // The client's number is also stored as a ClientMsisdn row.
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = clientId, PhoneNumber = number });
            // ITGStandIn.Balances is keyed by the bare number, which is the form stored on the
            // client.
            ITGStandIn.Balances[number] = 50m;
            var operatorId = Random.Shared.Next(1000, 9999);
            var productId = Random.Shared.Next(10000, 99999);
            // A random receiver number, which DToneStandIn.Numbers maps to the seeded operator.
            var receiver = "+9715" + Random.Shared.Next(10000000, 99999999);
            DToneStandIn.Operators[operatorId] = new DToneStandIn.Operator(operatorId, "Etisalat UAE", "ARE");
            DToneStandIn.Numbers[receiver] = operatorId;
            DToneStandIn.Products[productId] = new DToneStandIn.Product(productId, "AED 20", "Airtime", operatorId, 20m, 20m, "AED", "AIRTIME", "FIXED_VALUE_RECHARGE");
            var transfers = services.GetRequiredService<IInternationalTransferService>();

            var created = await transfers.CreateTransaction(new Entities.API.Models.DToneModels.CreateTransactionRequest { ProductId = productId, ProductPrice = 20m, MobileNumber = receiver }, clientId, ServiceLanguage.English);
            // Creating leaves the transaction at CREATED.
            Assert.Equal("CREATED", DToneStandIn.Transactions[created.TransactionId].Status);
            await transfers.ConfirmTansaction(created.TransactionId, clientId);
            Assert.Equal("CONFIRMED", DToneStandIn.Transactions[created.TransactionId].Status);
            // After confirmation, 50 − 20 leaves 30 on ITG.
            Assert.Equal(30m, ITGStandIn.Balances[number]);
            // A second confirmation is refused.
            Assert.Equal(KSAExceptionCode.DTone.DToneTransactionAlreadyConfirmed, (await Assert.ThrowsAsync<KSAException>(() => transfers.ConfirmTansaction(created.TransactionId, clientId))).Code);
            // A price of 51 is refused as InsufficientSenderBalance. It exceeds both the 30 left
            // on ITG and 500000 divided by the 10000 factor.
            Assert.Equal(KSAExceptionCode.DTone.InsufficientSenderBalance, (await Assert.ThrowsAsync<KSAException>(() => transfers.CreateTransaction(new Entities.API.Models.DToneModels.CreateTransactionRequest { ProductId = productId, ProductPrice = 51m, MobileNumber = receiver }, clientId, ServiceLanguage.English))).Code);
        }

        // A client with an unpaid activation order, and what the person will answer in the Nafath app.
        private static async Task<(Client Client, OtoOrder Order)> NafathClient(IServiceProvider services, string answer)
        {
            // The client has a national ID, so the activation request can name the person.
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), NationalityId = Unique("2", 9), NationalityType = 2 });
            // An onboarding order with its own MSISDN.
            var order = await services.GetOtoOrderRepository().Add(new OtoOrder { ClientId = client.Id, MSISDN = Unique("5", 8), Type = OrderType.Onboarding });
            // SematiStandIn.Answers holds the person's answer, keyed by national ID.
            SematiStandIn.Answers[client.NationalityId] = answer;
            return (client, order);
        }

        // The order's activation once the person's answer has come back through the gateway.
        private static async Task<ActivationTokenProcess> Answered(IServiceProvider services, int orderId)
        {
            // Polls up to 100 times with 100 ms pauses, about ten seconds in all, until the
            // order's process has a CallBackDate, because the answer arrives asynchronously.
            // Returns null if it never does.
            for (var i = 0; i < 100; i++)
            {
                // Relies on GetActivationInfoByOrderId returning the order's latest process, so
                // after a second Initiate it waits for that one's answer.
                var process = await services.GetActivationTokenProcessRepository().GetActivationInfoByOrderId(orderId);
                if (process?.CallBackDate != null)
                {
                    return process;
                }
                await Task.Delay(100);
            }
            return null;
        }

        [Fact]
        public async Task SematiActivationAsksThePersonInNafathAndActivatesOnceApproved()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var service = services.GetClientActivationService();
            // Takes the client and a NewLine order from SimOrder; the middle value isn't used.
            var (client, _, order) = await ActivationAndPortingTests.SimOrder(services, OrderType.NewLine);
            // The person will approve.
            SematiStandIn.Answers[client.NationalityId] = "completed";
            string iccid = "8996605" + order.MSISDN;
            // Each call starts a SimSwap for the order with the same ICCID and address.
            Task<InitiateActivationResponse> Initiate() => service.InitiateActivationProcess(new InitiateActivationRequestModel { OrderId = order.Id, MSISDN = order.MSISDN, ICCID = new List<string> { iccid }, ActionType = ActivationActionType.SimSwap }, client.Id, "127.0.0.1");

            // An unpaid order is refused once approved, and the refusal is kept.
            var refused = await Initiate();
            // The request Semati received is keyed by the returned transaction id.
            var asked = SematiStandIn.Activations[refused.TransId];
            // It carries the national ID, the action name, the MSISDN and the same Random given to
            // the client.
            Assert.Equal((client.NationalityId, "SimSwap", order.MSISDN, refused.Random), (asked.PersonId, asked.Service, asked.MSISDN, asked.Random));
            // Approved but unpaid ends as Failed.
            Assert.Equal(ActivateClientStatus.Failed, (await Answered(services, order.Id)).ActivationStatus);
            // A status check afterwards reports Payment_NotFound.
            Assert.Equal(KSAExceptionCode.Payment_NotFound, (await Assert.ThrowsAsync<KSAException>(() => service.CheckActivationStatus(new ActivationStatusRequest { OrderId = order.Id }, "127.0.0.1"))).Code);

            // Paid: the approval's token is kept and the order is activated with it.
            await ActivationAndPortingTests.PaidAtHyperPay(services, client, order);
            // After payment, a new initiation starts.
            var started = await Initiate();
            var process = await Answered(services, order.Id);
            Assert.Equal((started.TransId, "completed", ActivateClientStatus.Completed), (process.TransactionId, process.SematiStatus, process.ActivationStatus));
            // The token from the approval is stored against this transaction.
            Assert.Contains(await services.GetSematiTokenRepository().GetAll(), t => t.TransactionId == started.TransId && t.Token == process.SematiToken);
            Assert.Equal(ActivateClientStatus.Completed, (await service.CheckActivationStatus(new ActivationStatusRequest { OrderId = order.Id }, "127.0.0.1")).Status);
            var stored = await services.GetOtoOrderRepository().Find(order.Id);
            // The order gets the ICCID and is marked complete.
            Assert.Equal((iccid, true), (stored.ICCID, stored.IndividualCheckComplete));
            // The line is registered to the person in SematiStandIn.Lines.
            Assert.Equal(client.NationalityId, SematiStandIn.Lines["966" + order.MSISDN].PersonId);
            // The SIM is set on the Huawei subscriber.
            Assert.Equal(iccid, HuaweiStandIn.Store.FindSubscriber(order.MSISDN).ICCID);
        }

        [Fact]
        public async Task SematiActivationStatusFollowsRefusalsAndStartsAgainOnceExpired()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var service = services.GetClientActivationService();
            var (client, order) = await NafathClient(services, "denied");
            ActivationStatusRequest Status() => new ActivationStatusRequest { OrderId = order.Id };

            // Before any initiation, the status is NotStarted and Random is empty.
            Assert.Equal((ActivateClientStatus.NotStarted, ""), ((await service.CheckActivationStatus(Status(), "127.0.0.1")).Status, (await service.CheckActivationStatus(Status(), "127.0.0.1")).Random));
            var started = await service.InitiateActivationProcess(new InitiateActivationRequestModel { OrderId = order.Id, MSISDN = order.MSISDN, ActionType = ActivationActionType.Portability }, client.Id, "127.0.0.1");
            var denied = await Answered(services, order.Id);
            // The denied answer is recorded on the process.
            Assert.Equal(ActivateClientStatus.Denied, denied.ActivationStatus);
            // Checking a denied process throws RequestRejected.
            Assert.Equal(KSAExceptionCode.ActivationProcess.RequestRejected, (await Assert.ThrowsAsync<KSAException>(() => service.CheckActivationStatus(Status(), "127.0.0.1"))).Code);

            // An answer older than the callback period expires and the person is asked again.
            denied.CallBackDate = DateTime.UtcNow.AddHours(-1);
            // Saving a CallBackDate one hour old puts the answer outside the callback period.
            await services.GetActivationTokenProcessRepository().Update(denied);
            // The status check itself starts a new request.
            var again = await service.CheckActivationStatus(Status(), "127.0.0.1");
            Assert.Equal(ActivateClientStatus.Initiated, again.Status);
            var newest = await services.GetActivationTokenProcessRepository().GetActivationInfoByOrderId(order.Id);
            // The Random returned matches the new process.
            Assert.Equal(again.Random, newest.Random);
            // The new process has a new transaction id.
            Assert.NotEqual(started.TransId, newest.TransactionId);
            Assert.Equal(client.NationalityId, SematiStandIn.Activations[newest.TransactionId].PersonId);
            // The old process is marked as expired.
            Assert.True((await services.GetActivationTokenProcessRepository().Find(denied.Id)).IsExpired);

            // Semati refuses a request without the person.
            var unknown = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid() });
            // A client without a national ID is refused as REQUEST_MODEL_IS_INVALID.
            Assert.Equal(KSAExceptionCode.SematiActivationProcess.REQUEST_MODEL_IS_INVALID, (await Assert.ThrowsAsync<KSAException>(() => service.InitiateActivationProcess(new InitiateActivationRequestModel { OrderId = order.Id, ActionType = ActivationActionType.SimSwap }, unknown.Id, "127.0.0.1"))).Code);
        }

        [Fact]
        public async Task AbsherVerifiesThePersonBeforeActivatingAndUpdatesTheMobile()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var service = services.GetRequiredService<IAbsherService>();
            var records = services.GetAbsherTokenProcessRepository();
            var (client, _, order) = await ActivationAndPortingTests.SimOrder(services, OrderType.NewLine);
            (client.NationalityType, order.ICCID) = (1, Unique("8996606", 12));
            // NationalityType 1 and a 19-character ICCID are saved on the client and the order
            // before verification starts.
            await services.GetClientRepository().Update(client);
            await services.GetOtoOrderRepository().Update(order);

            var created = await service.InitiateActivationRequest(new InitiateAbsherVerificationRequest { OrderId = order.Id }, client.Id);
            var asked = AbsherStandIn.Verifications[created.TransactionId];
            // The request names the person, the order's MSISDN and the service
            // IssueNewMobileIndividual.
            Assert.Equal((client.NationalityId, order.MSISDN, "IssueNewMobileIndividual"), (asked.PersonId, asked.MSISDN, asked.ServiceName));
            var record = await records.GetTokenInfoByTransactionId(created.TransactionId);
            // The stored record links the client, the order and the ICCID, and starts as PENDING.
            Assert.Equal((client.Id, order.Id, order.ICCID, AbsherVerficationStatus.PENDING), (record.ClientId, record.OrderId, record.ICCID, record.AbsherVerficationStatus));
            // The stored token is one that AbsherStandIn issued.
            Assert.True(AbsherStandIn.Tokens.ContainsKey(record.AbsherToken));

            // Pending: nothing is activated. Completed: the paid order is activated with Absher's answer and the request is closed.
            var info = new CreateAbshserInfoRequest { TransactionId = created.TransactionId };
            Assert.Equal("PENDING", (await service.CheckActivationStatus(info, ServiceLanguage.English)).VerificationStatus);
            // While verification is pending, the order isn't marked complete.
            Assert.False((await services.GetOtoOrderRepository().Find(order.Id)).IndividualCheckComplete);
            await ActivationAndPortingTests.PaidAtHyperPay(services, client, order);
            // asked is the entry held in AbsherStandIn.Verifications, so changing its Status is
            // what the next check reads.
            asked.Status = "COMPLETED";
            Assert.Equal("COMPLETED", (await service.CheckActivationStatus(info, ServiceLanguage.English)).VerificationStatus);
            record = await records.GetTokenInfoByTransactionId(created.TransactionId);
            // The record becomes COMPLETED and MATCHED and is marked expired, which closes the
            // request.
            Assert.Equal((AbsherVerficationStatus.COMPLETED, "COMPLETED", "MATCHED", true), (record.AbsherVerficationStatus, record.RequestStatus, record.VerificatoinStatus, record.isExpired));
            Assert.True((await services.GetOtoOrderRepository().Find(order.Id)).IndividualCheckComplete);
            Assert.Equal(client.NationalityId, SematiStandIn.Lines["966" + order.MSISDN].PersonId);
            Assert.Equal(order.ICCID, HuaweiStandIn.Store.FindSubscriber(order.MSISDN).ICCID);
            // An unknown transaction id is refused.
            Assert.Equal(KSAExceptionCode.Absher.INVALID_TRANSACTIONID, (await Assert.ThrowsAsync<KSAException>(() => service.CheckActivationStatus(new CreateAbshserInfoRequest { TransactionId = "none" }, ServiceLanguage.English))).Code);

            // Updating the mobile stores the 966 form against the person in AbsherStandIn.Mobiles.
            Assert.Equal("SUCCESS", (await service.UpdateMobileNumber(new CreateUpdateMobileRequest { PersonId = client.NationalityId, MSISDN = "966" + order.MSISDN })).Status);
            Assert.Equal("966" + order.MSISDN, AbsherStandIn.Mobiles[client.NationalityId]);
        }
    }
}
