/*
 * Integration tests for promo-code batches and pools, acquisition promo codes and referral codes,
 * run against the shared back end. Each test opens its own DI scope from the fixture and seeds
 * repositories and the BSS store with freshly random numbers and offering ids, so rows left by
 * other tests or earlier runs don't match. It then calls the services and asserts on returned
 * amounts, log statuses and exception codes. Helpers build Excel uploads in memory, drop cached
 * plans and offers after seeding, and poll the SMSC's received list for the activation SMS. The
 * end-to-end tests place a SIM order through ActivationAndPortingTests.ClientSimOrder and activate
 * it through the onboarding service.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Hangfire;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.MappingModels;
using TorroRex.Entities.API.Models.OnboardingModels;
using TorroRex.Entities.API.Models.PromoCode;
using TorroRex.Entities.API.Models.ReferralCode.RequestModels;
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
    /// Tests in the same xUnit collection share one BackEndFixture instance and don't run in
    /// parallel with each other.
    /// </summary>
    [Collection("BackEnd")]
    public class PromoCodesAndReferralsTests
    {
        /// <summary>
        /// Shared across the collection; each test asks it for a new scope, so scoped services and
        /// repositories aren't reused between tests.
        /// </summary>
        private readonly BackEndFixture _fixture;

        public PromoCodesAndReferralsTests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// GetInt32's upper bound is exclusive, so this gives "5" plus 8 digits, e.g. "512345678".
        /// Callers add "966" where the full international form is needed, as ActivationSms does.
        /// </summary>
        private static string NewNumber()
        {
            return "5" + RandomNumberGenerator.GetInt32(10000000, 99999999);
        }

        /// <summary>
        /// Gives "PR" plus 7 digits, e.g. "PR1234567". These random ids keep plans, restrictions
        /// and logs from matching rows left by other tests.
        /// </summary>
        private static string NewOffering()
        {
            return "PR" + RandomNumberGenerator.GetInt32(1000000, 9999999);
        }

        /// <summary>
        /// Row 0 is written as the header and each later array as the next sheet row. ClosedXML
        /// rows and columns start at 1, hence r + 1 and c + 1. Null cells are left unset, while
        /// empty strings are written as values.
        /// </summary>
        internal static IFormFile Sheet(params string[][] rows)
        {
            // The stream is not disposed here because the returned FormFile reads from it later.
            var stream = new MemoryStream();
            // Disposing the workbook after SaveAs leaves the saved bytes in the memory stream.
            using (var book = new XLWorkbook())
            {
                var sheet = book.AddWorksheet("Clients");
                for (int r = 0; r < rows.Length; r++)
                {
                    for (int c = 0; c < rows[r].Length; c++)
                    {
                        if (rows[r][c] != null)
                            sheet.Cell(r + 1, c + 1).Value = rows[r][c];
                    }
                }
                book.SaveAs(stream);
            }
            // SaveAs leaves the position at the end. Without this reset, a reader of the form file
            // would start past the data.
            stream.Position = 0;
            // The length spans the whole stream, and the form field is named "file" with an .xlsx
            // file name.
            return new FormFile(stream, 0, stream.Length, "file", "clients.xlsx");
        }

        // The service caches plans and client offers in the shared memory cache; each test starts from the database.
        private static void ClearCaches(IServiceProvider services)
        {
            var cache = services.GetRequiredService<IMemoryCache>();
            // These key strings must match the service's own cache keys. Otherwise plans or offers
            // cached by an earlier test would hide the rows just seeded.
            cache.Remove("Client:client-primary-plans-all");
            cache.Remove("MGMClientInfo:MGMClientInfo-all");
        }

        /// <summary>
        /// Both language texts are stored on one row, and GetTerms picks the field that matches the
        /// requested ServiceLanguage.
        /// </summary>
        [Fact]
        public async Task ReferralTermsAreGivenInTheAskedLanguage()
        {
            using var scope = _fixture.Scope();
            await scope.ServiceProvider.GetRequiredService<IReferralCodeTermsRepository>().Add(new ReferralCodeTerms { TermsEn = "Invite five friends", TermsAr = "ادع خمسة أصدقاء" });
            var service = scope.ServiceProvider.GetRequiredService<IReferralCodeTermsService>();

            Assert.Equal("Invite five friends", (await service.GetTerms(ServiceLanguage.English)).terms);
            Assert.Equal("ادع خمسة أصدقاء", (await service.GetTerms(ServiceLanguage.Arabic)).terms);
        }

        [Fact]
        public async Task UploadAddsKnownNumbersAndSkipsTheRestWithReasons()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            // known has a plan and a discount, and appears twice. unknown is never registered.
            // noDiscount has no discount offer. afterBlank sits below an all-empty row.
            string known = NewNumber(), twice = NewNumber(), unknown = NewNumber(), noDiscount = NewNumber(), afterBlank = NewNumber();
            string offering = NewOffering();
            var msisdns = services.GetRequiredService<IClientMsisdnRepository>();
            // Only these three numbers get ClientMsisdn rows, which the upload resolves into the
            // client id and MSISDN id.
            var knownMsisdn = await msisdns.Add(new ClientMsisdn { ClientId = 7001, PhoneNumber = known });
            await msisdns.Add(new ClientMsisdn { ClientId = 7002, PhoneNumber = noDiscount });
            await msisdns.Add(new ClientMsisdn { ClientId = 7003, PhoneNumber = afterBlank });
            // The Plan column of the first data row holds this offering id, which the upload turns
            // into PrimaryPlanId.
            var plan = await services.GetRequiredService<IPrimaryPlanRepository>().Add(new PrimaryPlan { OfferingId = offering, Price = 100, PaymentType = PaymentType.OneTime });

            // The header row is not reported. The second known row is rejected because the number
            // already has an info row from the first. The all-empty row ends reading, so the
            // afterBlank row is neither added nor reported.
            var skipped = await services.GetRequiredService<IClientReferralCodeInfoService>().Upload(Sheet(
                new[] { "MSISDN", "Plan", "Discount offer", "Percentage", "Free units" },
                new[] { known, offering, "D-1", "30", "" },
                new[] { known, "", "D-2", "40", "" },
                new[] { unknown, "", "D-3", "10", "" },
                new[] { noDiscount, "", "", "10", "" },
                new[] { "", "", "", "", "" },
                new[] { afterBlank, "", "D-4", "10", "" }));

            // Skipped entries come back as number-to-reason pairs in sheet order. The blank row
            // and the row after it produce none.
            Assert.Equal(new[] { $"{known}:already exists", $"{unknown}:Client MSISDN not found", $"{noDiscount}:Discount field is empty" },
                skipped.Select(s => $"{s.Key}:{s.Value}"));
            var added = Assert.Single(await services.GetRequiredService<IClientReferralCodeInfoRepository>().Get(known));
            // The single stored row carries the first upload row's values: client 7001, that
            // client's MSISDN id, the plan's id, 30 percent and offer "D-1".
            Assert.Equal((knownMsisdn.ClientId, knownMsisdn.Id, plan.Id, 30, "D-1"), (added.ClientId, added.MsisdnId, added.PrimaryPlanId.Value, added.DiscountPercentage, added.DiscountOfferId));
            // Confirms that the row after the blank one was never processed.
            Assert.Empty(await services.GetRequiredService<IClientReferralCodeInfoRepository>().Get(afterBlank));
        }

        [Fact]
        public async Task DiscountComesFromTheClientOffersThenFromTheDefaultReferralOffer()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var infos = services.GetRequiredService<IClientReferralCodeInfoRepository>();
            // single has one info row with no offering. several has one row per offering.
            // subscriber has no info rows but a BSS subscription. stranger's BSS primary offering
            // matches no plan.
            string single = NewNumber(), several = NewNumber(), subscriber = NewNumber(), stranger = NewNumber();
            string planA = NewOffering(), planB = NewOffering();
            await infos.Add(new ClientReferralCodeInfo { Msisdn = single, DiscountPercentage = 15 });
            await infos.Add(new ClientReferralCodeInfo { Msisdn = several, PrimaryOfferingId = planA, DiscountPercentage = 20 });
            await infos.Add(new ClientReferralCodeInfo { Msisdn = several, PrimaryOfferingId = planB, DiscountPercentage = 25 });
            // Only planA is a known plan. Its FixedBill payment type selects which referral offers
            // apply in the fallback.
            await services.GetRequiredService<IPrimaryPlanRepository>().Add(new PrimaryPlan { OfferingId = planA, Price = 50, PaymentType = PaymentType.FixedBill });
            var offers = services.GetRequiredService<IReferralCodeOffersRepository>();
            // This non-default FixedBill offer (5%) must be passed over in favour of the default
            // one (35%).
            await offers.Add(new ReferralCodeOffers { PaymentType = PaymentType.FixedBill, IsDefault = false, DiscountPercentage = 5 });
            await offers.Add(new ReferralCodeOffers { PaymentType = PaymentType.FixedBill, IsDefault = true, DiscountPercentage = 35 });
            // The random IdNum keeps this customer distinct from customers added to the shared BSS
            // store by other tests.
            var customer = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = "Huda", IdType = "1", IdNum = Guid.NewGuid().ToString("N") });
            HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = subscriber, CustId = customer.CustId, PrimaryOfferingId = planA })
                .Offerings.Add(new HuaweiOffering { OfferingId = planA, Primary = true, PurchaseSeq = 1 });
            HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = stranger, CustId = customer.CustId, PrimaryOfferingId = "unknown" })
                .Offerings.Add(new HuaweiOffering { OfferingId = NewOffering(), Primary = true, PurchaseSeq = 1 });
            // The plans and offers above were just written to the database, so cached copies from
            // earlier tests are dropped before the service reads them.
            ClearCaches(services);
            var service = services.GetRequiredService<IClientReferralCodeInfoService>();

            // The lone row has no offering, so its 15% applies even though planB is asked for.
            Assert.Equal(15, await service.GetDiscountPercentage(single, planB));
            // With several rows, the row whose offering equals the requested planB wins, giving 25
            // rather than 20.
            Assert.Equal(25, await service.GetDiscountPercentage(several, planB));
            // With no info rows, the discount comes from the subscriber's BSS primary offering
            // (planA), that plan's FixedBill payment type and the default offer for it: 35.
            Assert.Equal(35, await service.GetDiscountPercentage(subscriber, planA));
            // stranger's own BSS offering matches no plan, so asking about planA still fails. The
            // fallback goes by the subscriber's offering, not the one passed in.
            var ex = await Assert.ThrowsAsync<KSAException>(() => service.GetDiscountPercentage(stranger, planA));
            Assert.Same(KSAExceptionCode.Offer_Service_NumberHasNoPrimaryOffer, ex.Code);
        }

        [Fact]
        public async Task PoolUsageNeverFallsBelowZeroAndPlanRestrictionsCountOnlyWhenActive()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var pools = services.GetRequiredService<IPromoCodePoolRepository>();
            var poolPlans = services.GetRequiredService<IPromoCodePoolPlanRepository>();
            string code = "POOL" + NewNumber(), allowed = NewOffering(), other = NewOffering();
            // Starts at usage 0 with a limit of 2. No plan rows exist yet, so no plan restriction
            // applies.
            var pool = await pools.Add(new PromoCodePool { Code = code, PoolName = "Spring", UsageContext = PromoCodeUsageContext.Both, MaxUsageCount = 2, DefaultDiscountPercentage = 10, CreationDate = DateTime.UtcNow, ExpiryDate = DateTime.UtcNow.AddMonths(1), IsActive = true });

            // One increment followed by two decrements: the second decrement must leave the count
            // at 0, not -1.
            await pools.IncrementUsageCount(pool.Id);
            await pools.DecrementUsageCount(pool.Id);
            await pools.DecrementUsageCount(pool.Id);
            Assert.Equal(0, (await pools.GetByCode(code)).CurrentUsageCount);
            Assert.True(await pools.CodeExists(code));

            // With no restriction rows, every offering counts as allowed.
            Assert.True(await poolPlans.IsPlanAllowed(pool.Id, other, PromoCodePlanType.Primary));
            var restriction = await poolPlans.Add(new PromoCodePoolPlan { PoolId = pool.Id, OfferingId = allowed, PlanType = PromoCodePlanType.Primary, DiscountPercentage = 40, IsActive = true });
            // This row lists other only as Secondary, with 0%. It does not make other allowed as
            // Primary.
            await poolPlans.Add(new PromoCodePoolPlan { PoolId = pool.Id, OfferingId = other, PlanType = PromoCodePlanType.Secondary, DiscountPercentage = 0, IsActive = true });
            Assert.True(await poolPlans.IsPlanAllowed(pool.Id, allowed, PromoCodePlanType.Primary));
            // Once an active Primary restriction exists, only offerings listed for that plan type
            // are allowed.
            Assert.False(await poolPlans.IsPlanAllowed(pool.Id, other, PromoCodePlanType.Primary));
            Assert.Equal(40, await poolPlans.GetDiscountForPlan(pool.Id, allowed, PromoCodePlanType.Primary));
            // A 0% row yields null, the same as having no row at all.
            Assert.Null(await poolPlans.GetDiscountForPlan(pool.Id, other, PromoCodePlanType.Secondary));

            // Deactivating the only Primary restriction makes the pool unrestricted for Primary
            // again, while the Secondary row stays in place.
            restriction.IsActive = false;
            await poolPlans.Update(restriction);
            Assert.True(await poolPlans.IsPlanAllowed(pool.Id, other, PromoCodePlanType.Primary));
            Assert.Null(await poolPlans.GetDiscountForPlan(pool.Id, allowed, PromoCodePlanType.Primary));
        }

        [Fact]
        public async Task PromoLogsAreReadNewestFirstPerNumberAndStatus()
        {
            using var scope = _fixture.Scope();
            var logs = scope.ServiceProvider.GetRequiredService<IAcquisitionPromoCodeLogRepository>();
            // The random code makes the three rows below the only logs for it, which the final
            // count depends on.
            string code = "RBM" + NewNumber(), number = NewNumber(), otherNumber = NewNumber();
            await logs.Add(new AcquisitionPromoCodeLog { PromoCode = code, Msisdn = number, ClientId = 1, Status = AcquisitionPromoCodeStatus.Added });
            await logs.Add(new AcquisitionPromoCodeLog { PromoCode = code, Msisdn = number, ClientId = 1, OrderId = 77, Status = AcquisitionPromoCodeStatus.Redeemed });
            await logs.Add(new AcquisitionPromoCodeLog { PromoCode = code, Msisdn = otherNumber, ClientId = 2, Status = AcquisitionPromoCodeStatus.Added });

            // Of the two rows for this code and number, the later one (Redeemed) is returned.
            Assert.Equal(AcquisitionPromoCodeStatus.Redeemed, (await logs.GetLastLog(code, number)).Status);
            // This overload also matches the client id. Client 2 has otherNumber's only row.
            Assert.Equal(AcquisitionPromoCodeStatus.Added, (await logs.GetLastLog(code, 2, otherNumber)).Status);
            // Client 1 has no row for otherNumber, so the result is null rather than another
            // client's row.
            Assert.Null(await logs.GetLastLog(code, 1, otherNumber));
            // Filters by code and status: only number's row was Redeemed.
            Assert.Equal(number, (await logs.GetLastLogByPromoCodeAndStatus(code, (int)AcquisitionPromoCodeStatus.Redeemed)).Msisdn);
            // OrderId 77 was set only on the Redeemed row.
            Assert.Equal(AcquisitionPromoCodeStatus.Redeemed, (await logs.GetPromoLogByOrderAndPromo(77, code)).Status);
            Assert.Equal(3, (await logs.GetPromoLogs(code)).Count());
        }

        // Prices come from the order summary: the plan, the BSS one-off fees and the settings that convert them.
        private static async Task<PrimaryPlan> PricedPlan(IServiceProvider services, PaymentType paymentType)
        {
            // Plans are priced at 100 in the tests below, so a percentage equals the discount
            // amount. For example, 30% gives 30 off and a receipt total of 70.
            await PlansTests.EnsureSetting(services, SettingsType.ValueToDevideBy, "10000");
            // The display name "Red 100" is what the activation SMS text quotes.
            var plan = await services.GetRequiredService<IPrimaryPlanRepository>().Add(new PrimaryPlan { OfferingId = NewOffering(), Price = 100, PaymentType = paymentType, DisplayNameEN = "Red 100", NameEN = "Red 100" });
            // Drops the cached plan list so the new plan is seen by the service.
            ClearCaches(services);
            return plan;
        }

        // A new line's number was picked by the client; its tier's price is shown in the order summary.
        private static async Task PickedNumber(IServiceProvider services, Client client, string number)
        {
            var mappings = services.GetRequiredService<IMappingRepository>();
            // The Free tier mapping is added only when no active one exists, so repeated calls
            // from different tests don't add duplicate mappings.
            if (await mappings.GetActiveNumberCategory(NumberTiers.Free) == null)
            {
                await mappings.AddNumberCategoryMapping(new() { new NumberCategoryMappingDto { Tier = NumberTiers.Free, DisplayNameEN = "Free", DisplayNameAR = "مجاني", IsActive = true } });
            }
            // The log is keyed by both the client's id and its Guid.
            await services.GetRequiredService<IPickedMsisdnLogRepository>().Add(new PickedMsisdnLog { ClientId = client.Id, Msisdn = number, NumberTier = NumberTiers.Free, IsPick = true }, client.Guid);
        }

        [Fact]
        public async Task BatchesAndPoolsAreCreatedListedSwitchedAndTheirPlanDiscountsRemoved()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var promo = services.GetRequiredService<IPromoCodeService>();
            var plan = await PricedPlan(services, PaymentType.Prepaid);

            // The lower-case prefix "rbm" is stored upper-cased, as the next assertion shows. The
            // batch's own 30% plan discount overrides the 10% default for this plan.
            var batch = await promo.CreateBatch(new CreateBatchRequest { BatchName = "Spring", Prefix = "rbm", UsageContext = PromoCodeUsageContext.Acquisition, StartDate = DateTime.UtcNow, ExpiryMonths = DateTime.UtcNow.AddMonths(2), DefaultDiscountPercentage = 10,
                PlanDiscounts = new() { new AddPlanDiscountRequest { OfferingId = plan.OfferingId, PlanType = PromoCodePlanType.Primary, DiscountPercentage = 30 } } }, "admin");
            Assert.Equal(("RBM", 30m), (batch.Prefix, Assert.Single(batch.PlanDiscounts).DiscountPercentage));
            Assert.Contains(await promo.GetActiveBatches(), b => b.Id == batch.Id);
            // Deactivating removes the batch from GetActiveBatches, but GetAllBatches still
            // returns it with IsActive false.
            await promo.UpdateBatch(batch.Id, false);
            Assert.DoesNotContain(await promo.GetActiveBatches(), b => b.Id == batch.Id);
            Assert.False(Assert.Single(await promo.GetAllBatches(), b => b.Id == batch.Id).IsActive);
            // Adding a discount for an offering and plan type already on the batch replaces the
            // existing one, so the batch still has a single discount, now 40%.
            var changed = await promo.AddPlanDiscount(new AddPlanDiscountRequest { BatchId = batch.Id, OfferingId = plan.OfferingId, PlanType = PromoCodePlanType.Primary, DiscountPercentage = 40 });
            Assert.Equal(40m, Assert.Single(await promo.GetPlanDiscounts(batch.Id)).DiscountPercentage);
            // Removal deactivates the discount row instead of deleting it.
            await promo.RemovePlanDiscount(changed.Id);
            Assert.False(Assert.Single(await promo.GetPlanDiscounts(batch.Id)).IsActive);
            // "REFX" is refused as a prefix before any other field of this near-empty request is
            // checked.
            Assert.Equal(KSAExceptionCode.PromoCode.InvalidPrefix, (await Assert.ThrowsAsync<KSAException>(() => promo.CreateBatch(new CreateBatchRequest { Prefix = "REFX" }, "admin"))).Code);
            // An offering id that matches no plan is rejected with PlanNotFound.
            Assert.Equal(KSAExceptionCode.Plan.PlanNotFound, (await Assert.ThrowsAsync<KSAException>(() => promo.AddPlanDiscount(new AddPlanDiscountRequest { BatchId = batch.Id, OfferingId = "none", PlanType = PromoCodePlanType.Primary }))).Code);

            string code = "POOL" + NewNumber();
            var pool = await promo.CreatePool(new CreatePoolRequest { PoolName = "Summer", Code = code, UsageContext = PromoCodeUsageContext.Both, MaxUsageCount = 5, DefaultDiscountPercentage = 20, DiscountValidityMonths = 6, ExpiryMonths = DateTime.UtcNow.AddMonths(1),
                PlanRestrictions = new() { new AddPoolPlanRequest { OfferingId = plan.OfferingId, PlanType = PromoCodePlanType.Primary, DiscountPercentage = 25 } } }, "admin");
            // An unused pool's remaining count equals its maximum of 5. The restriction keeps its
            // 25%, and DiscountValidityMonths is stored as given (6).
            Assert.Equal((5, 25m, 6), (pool.RemainingUsageCount, Assert.Single(pool.PlanRestrictions).DiscountPercentage, (await services.GetRequiredService<IPromoCodePoolRepository>().Find(pool.Id)).DiscountValidityMonths));
            // One update both deactivates the pool and raises its limit to 9.
            await promo.UpdatePool(pool.Id, new UpdatePoolRequest { IsActive = false, MaxUsageCount = 9 });
            Assert.DoesNotContain(await promo.GetActivePools(), p => p.Id == pool.Id);
            Assert.Equal(9, (await promo.GetPool(pool.Id)).MaxUsageCount);
            // As with batch discounts, removing a pool plan leaves it in place but inactive.
            await promo.RemovePoolPlan(Assert.Single(await promo.GetPoolPlans(pool.Id)).Id);
            Assert.False(Assert.Single(await promo.GetPoolPlans(pool.Id)).IsActive);
            // Reusing an existing pool code fails with PoolCodeAlreadyExists, even for a request
            // that otherwise carries only a usage count.
            Assert.Equal(KSAExceptionCode.PromoCode.PoolCodeAlreadyExists, (await Assert.ThrowsAsync<KSAException>(() => promo.CreatePool(new CreatePoolRequest { Code = code, MaxUsageCount = 1 }, "admin"))).Code);
        }

        [Fact]
        public async Task OffersPoolCodeShowsItsAddOnsAndIsCancelledBeforeAnyIsTaken()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var promo = services.GetRequiredService<IPromoCodeService>();
            string code = "OFFERS" + NewNumber(), number = NewNumber(), offering = NewOffering();
            // The add-on is a Data secondary plan, matching the pool's Secondary restriction
            // below.
            await services.GetSecondaryPlanRepository().Add(new SecondaryPlan { OfferingId = offering, OfferingName = "Addon " + offering, DisplayNameEN = "Addon " + offering, Price = 50, PlanType = TorroRex.Entities.Enums.Plan.PlanType.Data });
            await promo.CreatePool(new CreatePoolRequest { PoolName = "Add-ons", Code = code, UsageContext = PromoCodeUsageContext.Offers, MaxUsageCount = 5, DefaultDiscountPercentage = 20, ExpiryMonths = DateTime.UtcNow.AddMonths(1),
                PlanRestrictions = new() { new AddPoolPlanRequest { OfferingId = offering, PlanType = PromoCodePlanType.Secondary, DiscountPercentage = 20 } } }, "admin");
            // In the Offers context ApplyCode returns a PromoCodeOfferResultDTO; the Acquisition
            // tests cast it to ApplyPromoCodeResultDTO. The cast throws if the service returns the
            // other type. Client id 1 is used here and in the log lookup.
            var applied = (PromoCodeOfferResultDTO)await promo.ApplyCode(new ApplyPromoCodeRequest { Code = code, PhoneNumber = number, UsageContext = PromoCodeUsageContext.Offers }, 1, ServiceLanguage.English);
            // The result lists the pool's restricted add-ons, here the single secondary offering.
            Assert.Equal(offering, Assert.Single(applied.PromoOfferInfo).OfferingId);

            var cancelled = await promo.CancelCode(code, number, 1, ServiceLanguage.English);
            // Cancelling returns a zero discount and clears isPromoCode. The offers log row for
            // client 1, the number and the code becomes Cancelled.
            Assert.Equal((0m, false), (cancelled.discount, cancelled.isPromoCode));
            Assert.Equal(OfferPromoStatus.Cancelled, (await services.GetOffersPromoLogRepository().GetPromoLog(1, number, code)).Status);
        }

        [Fact]
        public async Task BatchCodeIsGeneratedAppliedCancelledRedeemedPaidActivatedAndItsSmsSent()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var promo = services.GetRequiredService<IPromoCodeService>();
            var logs = services.GetRequiredService<IAcquisitionPromoCodeLogRepository>();
            var plan = await PricedPlan(services, PaymentType.Prepaid);
            // A fresh Guid-based email and Guid keep this client distinct across runs.
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), Email = Guid.NewGuid().ToString("N") + "@example.com", Language = ServiceLanguage.English });
            string number = NewNumber();
            // The order summary for this client includes the picked Free-tier number as well as
            // the plan.
            await PickedNumber(services, client, number);
            var batch = await promo.CreateBatch(new CreateBatchRequest { BatchName = "Codes", Prefix = "SUMMER", UsageContext = PromoCodeUsageContext.Acquisition, StartDate = DateTime.UtcNow, ExpiryMonths = DateTime.UtcNow.AddMonths(2), DefaultDiscountPercentage = 10, DiscountValidityMonths = 3,
                PlanDiscounts = new() { new AddPlanDiscountRequest { OfferingId = plan.OfferingId, PlanType = PromoCodePlanType.Primary, DiscountPercentage = 30 } } }, "admin");

            // Three codes are generated for the batch; the batch's total is checked only after
            // SaveGeneratedCodes.
            var generated = await promo.GenerateCodes(new GenerateCodesRequest { BatchId = batch.Id, Count = 3 });
            // Each code is the 6-letter prefix followed by 6 more characters, 12 in all.
            Assert.All(generated.GeneratedCodes, c => Assert.Equal(("SUMMER", 12), (c.Substring(0, 6), c.Length)));
            await promo.SaveGeneratedCodes(generated);
            Assert.Equal(3, (await promo.GetBatch(batch.Id)).TotalCodesCount);
            string code = generated.GeneratedCodes[0];

            var request = new ApplyPromoCodeRequest { Code = code, PhoneNumber = number, OfferingId = plan.OfferingId, UsageContext = PromoCodeUsageContext.Acquisition };
            // The plan discount of 30% on a price of 100 gives 30 off, and the receipt lines sum
            // to 70. The batch's 10% default is not used for this plan.
            var applied = (ApplyPromoCodeResultDTO)await promo.ApplyCode(request, client.Id, ServiceLanguage.English);
            Assert.Equal((30m, 30m, 70m), (applied.percentage, applied.discount, applied.ReceiptFields.Sum(f => f.Price)));
            Assert.Equal(AcquisitionPromoCodeStatus.Added, (await logs.GetLastLog(code, number)).Status);
            // Cancelling returns a zero discount and logs Cancelled. The same request can then be
            // applied again on the next line.
            Assert.Equal(0m, (await promo.CancelCode(code, number, client.Id, ServiceLanguage.English)).discount);
            Assert.Equal(AcquisitionPromoCodeStatus.Cancelled, (await logs.GetLastLog(code, number)).Status);
            await promo.ApplyCode(request, client.Id, ServiceLanguage.English);

            // A random order id makes GetAcquisitionLogForOrder find only this order's row.
            int orderId = RandomNumberGenerator.GetInt32(100000, 999999);
            // After redemption the code counts as used and no longer validates, while a sibling
            // code from the same batch still does.
            await promo.RedeemForOrder(code, number, orderId);
            Assert.True(await promo.IsCodeUsed(code));
            Assert.False(await promo.ValidateCode(code, PromoCodeUsageContext.Acquisition));
            Assert.True(await promo.ValidateCode(generated.GeneratedCodes[1], PromoCodeUsageContext.Acquisition));
            // A redeemed code can't be applied again, even by the same client and number.
            Assert.Equal(KSAExceptionCode.PromoCode.CodeAlreadyUsed, (await Assert.ThrowsAsync<KSAException>(() => promo.ApplyCode(request, client.Id, ServiceLanguage.English))).Code);
            // Paid, then activated: the log for this order ends as Activated.
            await promo.MarkAsPaid(code, orderId);
            await promo.MarkAsActivated(code, number);
            Assert.Equal(AcquisitionPromoCodeStatus.Activated, (await promo.GetAcquisitionLogForOrder(orderId, code)).Status);

            // The job is enqueued directly for the order and code here; ActivationSms then waits
            // for it to run in the background.
            services.GetRequiredService<IBackgroundJobClient>().Enqueue<IPromoCodeService>(s => s.SendPromoCodeActivationSms(orderId, code));
            var sms = await ActivationSms(number);
            // The SMS quotes the 30% plan discount and a validity date DiscountValidityMonths (3)
            // months from now, formatted dd/MM/yyyy.
            Assert.Contains($"Your promo code {code} has been successfully applied. A 30% discount is now active on your (Red 100), valid till {DateTime.UtcNow.AddMonths(3):dd/MM/yyyy}.", sms);
        }

        [Fact]
        public async Task AcquisitionCodesAreUploadedAppliedCancelledAndLoggedForAnOrder()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var acquisition = services.GetRequiredService<IAcquisitionPromoCodeService>();
            var logs = services.GetRequiredService<IAcquisitionPromoCodeLogRepository>();
            var plan = await PricedPlan(services, PaymentType.Prepaid);
            string code = "ACQ" + NewNumber(), number = NewNumber();

            // Row 1 is the header. Row 2 is valid. Row 3's discount "many" is not a number, so
            // that row is reported using its 1-based sheet row number.
            var failures = await acquisition.AddPromoCodes(Sheet(new[] { "Code", "Discount" }, new[] { code, "25" }, new[] { "ACQ" + NewNumber(), "many" }));
            Assert.Equal(new[] { "Row 3: Invalid promo code or discount" }, failures);
            // The exact list asserted here is RBM then SUMMER.
            Assert.Equal(new[] { "RBM", "SUMMER" }, acquisition.GetAvailablePrefixes());

            var request = new ReferralCodeReq { Code = code, PhoneNumber = number, PrimaryOfferingId = plan.OfferingId, IsMNP = true };
            // The uploaded 25% applies to the price of 100, giving a discount of 25. Client id
            // 7101 is used for apply and cancel alike.
            var applied = await acquisition.ApplyPromoCode(request, 7101, ServiceLanguage.English);
            Assert.Equal((25, 25m), (applied.percentage, applied.discount));
            // This service logs Applied and Canceled, which are different enum members from the
            // Added and Cancelled that IPromoCodeService uses.
            Assert.Equal(AcquisitionPromoCodeStatus.Applied, (await logs.GetLastLog(code, number)).Status);
            await acquisition.CancelPromoCode(request, 7101, ServiceLanguage.English);
            Assert.Equal(AcquisitionPromoCodeStatus.Canceled, (await logs.GetLastLog(code, number)).Status);
            // After cancelling there is no applied log left, so a second cancel reports NotFound.
            Assert.Equal(KSAExceptionCode.AcquisitionPromoCode_NotFound, (await Assert.ThrowsAsync<KSAException>(() => acquisition.CancelPromoCode(request, 7101, ServiceLanguage.English))).Code);
            Assert.Equal(KSAExceptionCode.AcquisitionPromoCode_NotFound, (await Assert.ThrowsAsync<KSAException>(() => acquisition.ApplyPromoCode(new ReferralCodeReq { Code = "none", PhoneNumber = number, PrimaryOfferingId = plan.OfferingId }, 7101, ServiceLanguage.English))).Code);

            // The code is valid while no log for it is Done. Adding a Done row for order 88 makes
            // the same check throw AlreadyRedeemed.
            Assert.True(await acquisition.PromoCodeApplingValidity(code));
            await logs.Add(new AcquisitionPromoCodeLog { PromoCode = code, Msisdn = number, ClientId = 7101, OrderId = 88, Status = AcquisitionPromoCodeStatus.Done });
            Assert.Equal(KSAExceptionCode.AcquisitionPromoCode_AlreadyRedeemed, (await Assert.ThrowsAsync<KSAException>(() => acquisition.PromoCodeApplingValidity(code))).Code);
        }

        // The promo code's activation SMS to the number, once the background job has sent it.
        private static async Task<string> ActivationSms(string number)
        {
            // The loop runs up to 100 times at 100 ms (about 10 seconds) and stops early once
            // "Enjoy" appears. Otherwise it returns whatever text was collected, possibly empty,
            // for the caller's assertion to report.
            string sms = "";
            for (int i = 0; i < 100 && !sms.Contains("Enjoy"); i++)
            {
                await Task.Delay(100);
                // Joins every message sent to "966" plus the number, so the result can include any
                // earlier messages to that number.
                sms = string.Concat(SmscStandIn.Received.Where(m => m.To == "966" + number).Select(m => m.Text));
            }
            return sms;
        }

        // The order's activation, as the client asks for it once the order is paid.
        private static async Task Activate(IServiceProvider services, Client client, OtoOrder order)
        {
            // The Success flag and PrimaryOrder type are passed for a primary SIM order, and the
            // call must report ActivationSuccessfull.
            Assert.True((await services.GetOnboardingService().ActivateSim(new SimActivationRequest { OrderId = order.Id }, client.Id, IndividualServiceExceptionFlag.Success, OrderType.PrimaryOrder)).ActivationSuccessfull);
        }

        [Fact]
        public async Task PoolCodeOnASimOrderIsPaidWithItThenActivatedAndItsSmsSent()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var promo = services.GetRequiredService<IPromoCodeService>();
            var plan = await PricedPlan(services, PaymentType.Prepaid);
            string code = "POOL" + NewNumber();
            // The pool has no plan restrictions, so its 20% default applies to the plan, as the
            // SMS text shows.
            await promo.CreatePool(new CreatePoolRequest { PoolName = "Launch", Code = code, UsageContext = PromoCodeUsageContext.Acquisition, MaxUsageCount = 5, DefaultDiscountPercentage = 20, DiscountValidityMonths = 3, ExpiryMonths = DateTime.UtcNow.AddMonths(1) }, "admin");

            // The callback runs while the order is being built. It receives the buyer and the new
            // line's number, and returns the code that goes with the order.
            var (client, order) = await ActivationAndPortingTests.ClientSimOrder(services, plan, async (buyer, number) =>
            {
                await promo.ApplyCode(new ApplyPromoCodeRequest { Code = code, PhoneNumber = number, OfferingId = plan.OfferingId, UsageContext = PromoCodeUsageContext.Acquisition }, buyer.Id, ServiceLanguage.English);
                return code;
            });
            // ClientSimOrder completes payment, so the log for this order is already Paid.
            Assert.Equal(AcquisitionPromoCodeStatus.Paid, (await promo.GetAcquisitionLogForOrder(order.Id, code)).Status);
            await Activate(services, client, order);

            Assert.Equal(AcquisitionPromoCodeStatus.Activated, (await promo.GetAcquisitionLogForOrder(order.Id, code)).Status);
            // Activation schedules the SMS job instead of running it. The job is found by method
            // name and first argument (the order id); Single throws if there is none or more than
            // one.
            var sms = JobStorage.Current.GetMonitoringApi().ScheduledJobs(0, int.MaxValue).Single(j => j.Value.Job.Method.Name == nameof(IPromoCodeService.SendPromoCodeActivationSms) && (int)j.Value.Job.Args[0] == order.Id);
            // Requeuing moves the scheduled job to run now, so the test doesn't wait for its
            // schedule.
            services.GetRequiredService<IBackgroundJobClient>().Requeue(sms.Key);
            Assert.Contains($"Your promo code {code} has been successfully applied. A 20% discount is now active on your (Red 100)", await ActivationSms(order.MSISDN));
        }

        // The referral bonuses of the first five members, and the default discount of a one-time plan's referral code.
        internal static async Task ReferralOffersAndBonuses(IServiceProvider services)
        {
            var bonuses = services.GetRequiredService<IReferralCodeBonusRepository>();
            // Bonus rows are added at 10 each until at least five exist. Rows that already exist
            // are left unchanged.
            while ((await bonuses.GetAll()).Count() < 5)
            {
                await bonuses.Add(new ReferralCodeBonus { BonusAmount = 10 });
            }
            var offers = services.GetRequiredService<IReferralCodeOffersRepository>();
            // The 15% default OneTime offer is added only when no default OneTime offer exists
            // yet.
            if (!(await offers.GetAll()).Any(o => o.PaymentType == PaymentType.OneTime && o.IsDefault))
            {
                await offers.Add(new ReferralCodeOffers { PaymentType = PaymentType.OneTime, IsDefault = true, DiscountPercentage = 15 });
            }
        }

        [Fact]
        public async Task ReferralCodeIsGeneratedAppliedCancelledAndEarnsTheReferrerItsBonusOnceTheReferredLineIsActivated()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var referrals = services.GetRequiredService<IReferralCodeLogService>();
            var logs = services.GetRequiredService<IReferralCodeLogRepository>();
            var plan = await PricedPlan(services, PaymentType.OneTime);
            await ReferralOffersAndBonuses(services);
            string referrer = NewNumber(), newcomer = NewNumber();
            // The subscription dates decide eligibility below: the client subscribed two months
            // ago can refer, the one subscribed three days ago can't.
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), Email = Guid.NewGuid().ToString("N") + "@example.com", SubscriptionDate = DateTime.UtcNow.AddMonths(-2) });
            var recent = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), Email = Guid.NewGuid().ToString("N") + "@example.com", SubscriptionDate = DateTime.UtcNow.AddDays(-3) });
            // The referrer's number must belong to client so the referral logs carry that client's
            // id.
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = referrer });
            var customer = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = "Huda", IdType = "1", IdNum = Guid.NewGuid().ToString("N") });
            // The referrer also needs a BSS subscription on the plan's offering.
            HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = referrer, CustId = customer.CustId, PrimaryOfferingId = plan.OfferingId })
                .Offerings.Add(new HuaweiOffering { OfferingId = plan.OfferingId, Primary = true, PurchaseSeq = 1 });

            // Generating from "966" plus the number and from the bare number returns the same
            // code.
            string code = await referrals.GenerateReferralCode("966" + referrer);
            Assert.StartsWith("REF", code);
            Assert.Equal(code, await referrals.GenerateReferralCode(referrer));
            Assert.True((await referrals.IsEligibleToReferr(referrer, client.Id)).Eligible);
            Assert.False((await referrals.IsEligibleToReferr(referrer, recent.Id)).Eligible);

            var request = new ReferralCodeReq { Code = code, PhoneNumber = newcomer, PrimaryOfferingId = plan.OfferingId, IsMNP = true };
            // The default 15% OneTime offer on a price of 100 gives 15 off and a receipt total of
            // 85.
            var applied = await referrals.ApplyReferralCode(request, recent.Id, ServiceLanguage.English);
            Assert.Equal((15, 15m, 85m), (applied.percentage, applied.discount, applied.ReceiptFields.Sum(f => f.Price)));
            var active = await logs.GetLastByCode(code, newcomer);
            // The Active log records the referrer's client as ClientId and the applying client as
            // ReferredClientId.
            Assert.Equal((ReferralCodeStatus.Active, client.Id, recent.Id), (active.Status, active.ClientId, active.ReferredClientId.Value));
            // The referrer's client can't cancel the code; only the client that applied it can, on
            // the next line.
            Assert.Equal(KSAExceptionCode.ReferralCode.Invalid, (await Assert.ThrowsAsync<KSAException>(() => referrals.CancelReferralCode(request, client.Id, ServiceLanguage.English))).Code);
            await referrals.CancelReferralCode(request, recent.Id, ServiceLanguage.English);
            Assert.Equal(ReferralCodeStatus.Cancelled, (await logs.GetLastByCode(code, newcomer)).Status);
            // An unknown code starting with "REF" is reported as Invalid.
            Assert.Equal(KSAExceptionCode.ReferralCode.Invalid, (await Assert.ThrowsAsync<KSAException>(() => referrals.ApplyReferralCode(new ReferralCodeReq { Code = "REFnone", PhoneNumber = newcomer, PrimaryOfferingId = plan.OfferingId }, recent.Id, ServiceLanguage.English))).Code);

            // A newcomer orders a SIM with the code and pays: once the line is activated the referrer earns the bonus and the newcomer is a member.
            var (newClient, order) = await ActivationAndPortingTests.ClientSimOrder(services, plan, async (buyer, number) =>
            {
                // The code is applied again, this time for the new buyer and its own number, which
                // has no earlier log.
                await referrals.ApplyReferralCode(new ReferralCodeReq { Code = code, PhoneNumber = number, PrimaryOfferingId = plan.OfferingId }, buyer.Id, ServiceLanguage.English);
                return code;
            });
            // After payment the order's referral log is Paid; activating the line turns it into
            // Success.
            Assert.Equal(ReferralCodeStatus.Paid, (await logs.GetLogByOrderAndPromo(order.Id, code)).Status);
            await Activate(services, newClient, order);
            Assert.Equal(ReferralCodeStatus.Success, (await logs.GetLogByOrderAndPromo(order.Id, code)).Status);
            // EndsWith matches the referrer's number whether or not the SMS was sent with the 966
            // prefix. The 10 SAR matches the seeded bonus amount.
            Assert.Contains($"using your referral code {code} , and you've earned a bonus of 10 SAR", string.Concat(SmscStandIn.Received.Where(m => m.To.EndsWith(referrer)).Select(m => m.Text)));
            // An ITG push to the referrer's number must also mention the code.
            Assert.Contains(ITGStandIn.Pushes, p => p.Msisdn == referrer && p.Content.Contains(code));

            // Cached offers are dropped before MembersDetails reads the discount percentage.
            ClearCaches(services);
            var members = await referrals.MembersDetails(client.Id, ServiceLanguage.English);
            Assert.Equal(15, members.DiscountPercentage);
            // The one successful referral makes the first of five member slots active.
            Assert.Equal(new[] { true, false, false, false, false }, members.Members.Take(5).Select(m => m.IsActive));
            // recent never generated a code, so asking for its members fails with NotGenerated.
            Assert.Equal(KSAExceptionCode.ReferralCode.NotGenerated, (await Assert.ThrowsAsync<KSAException>(() => referrals.MembersDetails(recent.Id, ServiceLanguage.English))).Code);
        }
    }
}
