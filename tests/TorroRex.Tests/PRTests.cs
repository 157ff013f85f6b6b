using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Services.Contracts;
using TorroRex.StandIns;
using Xunit;

namespace TorroRex.Tests
{
    [Collection("BackEnd")]
    public class PRTests
    {
        private readonly BackEndFixture _fixture;

        public PRTests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        private static string NewNumber()
        {
            return "5" + RandomNumberGenerator.GetInt32(10000000, 99999999);
        }

        private static string NewOffering()
        {
            return "PR" + RandomNumberGenerator.GetInt32(1000000, 9999999);
        }

        internal static IFormFile Sheet(params string[][] rows)
        {
            var stream = new MemoryStream();
            using (var book = new XLWorkbook())
            {
                var sheet = book.AddWorksheet("Clients");
                for (int r = 0; r < rows.Length; r++)
                {
                    for (int c = 0; c < rows[r].Length; c++)
                    {
                        sheet.Cell(r + 1, c + 1).Value = rows[r][c];
                    }
                }
                book.SaveAs(stream);
            }
            stream.Position = 0;
            return new FormFile(stream, 0, stream.Length, "file", "clients.xlsx");
        }

        // The service caches plans and client offers in the shared memory cache; each test starts from the database.
        private static void ClearCaches(IServiceProvider services)
        {
            var cache = services.GetRequiredService<IMemoryCache>();
            cache.Remove("Client:client-primary-plans-all");
            cache.Remove("MGMClientInfo:MGMClientInfo-all");
        }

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
            string known = NewNumber(), twice = NewNumber(), unknown = NewNumber(), noDiscount = NewNumber(), afterBlank = NewNumber();
            string offering = NewOffering();
            var msisdns = services.GetRequiredService<IClientMsisdnRepository>();
            var knownMsisdn = await msisdns.Add(new ClientMsisdn { ClientId = 7001, PhoneNumber = known });
            await msisdns.Add(new ClientMsisdn { ClientId = 7002, PhoneNumber = noDiscount });
            await msisdns.Add(new ClientMsisdn { ClientId = 7003, PhoneNumber = afterBlank });
            var plan = await services.GetRequiredService<IPrimaryPlanRepository>().Add(new PrimaryPlan { OfferingId = offering, Price = 100, PaymentType = PaymentType.OneTime });

            var skipped = await services.GetRequiredService<IClientReferralCodeInfoService>().Upload(Sheet(
                new[] { "MSISDN", "Plan", "Discount offer", "Percentage", "Free units" },
                new[] { known, offering, "D-1", "30", "" },
                new[] { known, "", "D-2", "40", "" },
                new[] { unknown, "", "D-3", "10", "" },
                new[] { noDiscount, "", "", "10", "" },
                new[] { "", "", "", "", "" },
                new[] { afterBlank, "", "D-4", "10", "" }));

            Assert.Equal(new[] { $"{known}:already exists", $"{unknown}:Client MSISDN not found", $"{noDiscount}:Discount field is empty" },
                skipped.Select(s => $"{s.Key}:{s.Value}"));
            var added = Assert.Single(await services.GetRequiredService<IClientReferralCodeInfoRepository>().Get(known));
            Assert.Equal((knownMsisdn.ClientId, knownMsisdn.Id, plan.Id, 30, "D-1"), (added.ClientId, added.MsisdnId, added.PrimaryPlanId.Value, added.DiscountPercentage, added.DiscountOfferId));
            Assert.Empty(await services.GetRequiredService<IClientReferralCodeInfoRepository>().Get(afterBlank));
        }

        [Fact]
        public async Task DiscountComesFromTheClientOffersThenFromTheDefaultReferralOffer()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var infos = services.GetRequiredService<IClientReferralCodeInfoRepository>();
            string single = NewNumber(), several = NewNumber(), subscriber = NewNumber(), stranger = NewNumber();
            string planA = NewOffering(), planB = NewOffering();
            await infos.Add(new ClientReferralCodeInfo { Msisdn = single, DiscountPercentage = 15 });
            await infos.Add(new ClientReferralCodeInfo { Msisdn = several, PrimaryOfferingId = planA, DiscountPercentage = 20 });
            await infos.Add(new ClientReferralCodeInfo { Msisdn = several, PrimaryOfferingId = planB, DiscountPercentage = 25 });
            await services.GetRequiredService<IPrimaryPlanRepository>().Add(new PrimaryPlan { OfferingId = planA, Price = 50, PaymentType = PaymentType.FixedBill });
            var offers = services.GetRequiredService<IReferralCodeOffersRepository>();
            await offers.Add(new ReferralCodeOffers { PaymentType = PaymentType.FixedBill, IsDefault = false, DiscountPercentage = 5 });
            await offers.Add(new ReferralCodeOffers { PaymentType = PaymentType.FixedBill, IsDefault = true, DiscountPercentage = 35 });
            var customer = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = "Huda", IdType = "1", IdNum = Guid.NewGuid().ToString("N") });
            HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = subscriber, CustId = customer.CustId, PrimaryOfferingId = planA })
                .Offerings.Add(new HuaweiOffering { OfferingId = planA, Primary = true, PurchaseSeq = 1 });
            HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = stranger, CustId = customer.CustId, PrimaryOfferingId = "unknown" })
                .Offerings.Add(new HuaweiOffering { OfferingId = NewOffering(), Primary = true, PurchaseSeq = 1 });
            ClearCaches(services);
            var service = services.GetRequiredService<IClientReferralCodeInfoService>();

            Assert.Equal(15, await service.GetDiscountPercentage(single, planB));
            Assert.Equal(25, await service.GetDiscountPercentage(several, planB));
            Assert.Equal(35, await service.GetDiscountPercentage(subscriber, planA));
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
            var pool = await pools.Add(new PromoCodePool { Code = code, PoolName = "Spring", UsageContext = PromoCodeUsageContext.Both, MaxUsageCount = 2, DefaultDiscountPercentage = 10, CreationDate = DateTime.UtcNow, ExpiryDate = DateTime.UtcNow.AddMonths(1), IsActive = true });

            await pools.IncrementUsageCount(pool.Id);
            await pools.DecrementUsageCount(pool.Id);
            await pools.DecrementUsageCount(pool.Id);
            Assert.Equal(0, (await pools.GetByCode(code)).CurrentUsageCount);
            Assert.True(await pools.CodeExists(code));

            Assert.True(await poolPlans.IsPlanAllowed(pool.Id, other, PromoCodePlanType.Primary));
            var restriction = await poolPlans.Add(new PromoCodePoolPlan { PoolId = pool.Id, OfferingId = allowed, PlanType = PromoCodePlanType.Primary, DiscountPercentage = 40, IsActive = true });
            await poolPlans.Add(new PromoCodePoolPlan { PoolId = pool.Id, OfferingId = other, PlanType = PromoCodePlanType.Secondary, DiscountPercentage = 0, IsActive = true });
            Assert.True(await poolPlans.IsPlanAllowed(pool.Id, allowed, PromoCodePlanType.Primary));
            Assert.False(await poolPlans.IsPlanAllowed(pool.Id, other, PromoCodePlanType.Primary));
            Assert.Equal(40, await poolPlans.GetDiscountForPlan(pool.Id, allowed, PromoCodePlanType.Primary));
            Assert.Null(await poolPlans.GetDiscountForPlan(pool.Id, other, PromoCodePlanType.Secondary));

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
            string code = "RBM" + NewNumber(), number = NewNumber(), otherNumber = NewNumber();
            await logs.Add(new AcquisitionPromoCodeLog { PromoCode = code, Msisdn = number, ClientId = 1, Status = AcquisitionPromoCodeStatus.Added });
            await logs.Add(new AcquisitionPromoCodeLog { PromoCode = code, Msisdn = number, ClientId = 1, OrderId = 77, Status = AcquisitionPromoCodeStatus.Redeemed });
            await logs.Add(new AcquisitionPromoCodeLog { PromoCode = code, Msisdn = otherNumber, ClientId = 2, Status = AcquisitionPromoCodeStatus.Added });

            Assert.Equal(AcquisitionPromoCodeStatus.Redeemed, (await logs.GetLastLog(code, number)).Status);
            Assert.Equal(AcquisitionPromoCodeStatus.Added, (await logs.GetLastLog(code, 2, otherNumber)).Status);
            Assert.Null(await logs.GetLastLog(code, 1, otherNumber));
            Assert.Equal(number, (await logs.GetLastLogByPromoCodeAndStatus(code, (int)AcquisitionPromoCodeStatus.Redeemed)).Msisdn);
            Assert.Equal(AcquisitionPromoCodeStatus.Redeemed, (await logs.GetPromoLogByOrderAndPromo(77, code)).Status);
            Assert.Equal(3, (await logs.GetPromoLogs(code)).Count());
        }
    }
}
