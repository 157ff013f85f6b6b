/*
 * Integration tests drive the plan-related services end to end: primary and secondary plans, promo
 * codes and targeted offers, plan categories, hero packages, free units, plan tags, a client's
 * current plan, app offers, plan and payment-type changes, and commitments. Each test opens a
 * scope from the shared fixture, resolves services from it, and seeds rows through repositories
 * and the in-memory subscriber and sales-app stores. It then checks returned values and
 * KSAException codes. The database, memory cache and static stores are shared by every test in the
 * collection, so tests work on random numbers, filter results down to their own rows, and compact
 * the cache after writing past the services.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.AccountModels;
using TorroRex.Entities.API.Models.CommitmentModels;
using TorroRex.Entities.API.Models.GlobalSettingsModels;
using TorroRex.Entities.API.Models.HeroPackageModels;
using TorroRex.Entities.API.Models.PlanModels.Categories;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OfferModels.Requests;
using TorroRex.Entities.API.Models.PromoOffersModels;
using TorroRex.Entities.API.Models.PlanModels.PrimaryPlans;
using TorroRex.Entities.API.Models.PlanModels.Tags;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.Plan;
using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.StandIns;
using Xunit;

namespace TorroRex.Tests
{
    /// <summary>
    /// Sits in the "BackEnd" xUnit collection, so it shares one BackEndFixture instance with the
    /// other classes in that collection and does not run in parallel with them.
    /// </summary>
    [Collection("BackEnd")]
    public class PlansTests
    {
        /// <summary>
        /// Held only to open a fresh DI scope per test; every service and repository a test uses
        /// comes from that scope.
        /// </summary>
        private readonly BackEndFixture _fixture;

        public PlansTests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// GetInt32 excludes its upper bound, so the result is "5" followed by eight digits, nine
        /// characters in all. Tests use it both as a phone number and as an offering ID or code
        /// suffix. Random values keep rows from different tests and runs apart in the shared
        /// database and stores, though uniqueness is not checked.
        /// </summary>
        private static string NewNumber()
        {
            return "5" + RandomNumberGenerator.GetInt32(10000000, 99999999);
        }

        /// <summary>
        /// Registers a customer and a subscriber for the number and gives the subscriber one
        /// primary offering with fixed effective and expire strings, which later tests read back as
        /// plan dates. The returned subscriber is the live object in the store, so tests can
        /// inspect or mutate it after service calls.
        /// </summary>
        private static HuaweiSubscriber Seed(string number, string primaryOfferingId)
        {
            // A fresh GUID as the ID number keeps each seeded customer distinct in the shared
            // store.
            var customer = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = "Sara", LastName = "Ali", IdType = "1", IdNum = Guid.NewGuid().ToString("N") });
            var subscriber = HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = number, CustId = customer.CustId, PrimaryOfferingId = primaryOfferingId });
            // The offerings list is changed under the store's own lock, the same lock later tests
            // take before adding offerings or free units to a subscriber.
            lock (HuaweiStandIn.Store)
            {
                subscriber.Offerings.Add(new HuaweiOffering { OfferingId = primaryOfferingId, OfferingName = "Plan " + primaryOfferingId, Primary = true, PurchaseSeq = HuaweiStandIn.Store.NextId(), EffectiveDate = "20260101000000", ExpireDate = "20270101000000" });
            }
            return subscriber;
        }

        /// <summary>
        /// Creates a global setting only when its key is missing, then clears the settings cache so
        /// the next read sees the new row. An existing key keeps whatever value it already has.
        /// </summary>
        internal static async Task EnsureSetting(IServiceProvider services, SettingsType key, string value)
        {
            var settings = services.GetGlobalSettingsService();
            // GetSettings returns a dictionary keyed by SettingsType; only its keys are consulted
            // here.
            if (!(await settings.GetSettings()).ContainsKey(key))
            {
                await settings.Create(new CreateGlobalSettingsRequest { Key = key, Value = value });
                // Without clearing, services reading settings through the cache in this scope
                // would not see the key just created.
                settings.ClearCache();
            }
        }

        /// <summary>
        /// Builds an active primary-plan request with English and Arabic display names derived from
        /// the offering ID. The "{price}" placeholder in the details text is filled when details
        /// are read: after an update to price 75, "Now {price}" comes back as "Now SAR 75".
        /// </summary>
        private static CreatePrimaryPlanRequest Plan(string offeringId, PaymentType paymentType, decimal price, bool newUsers = false, bool data = false)
        {
            return new CreatePrimaryPlanRequest
            {
                OfferingId = offeringId, NameEN = "Plan " + offeringId, DisplayNameEN = "Plan " + offeringId, DisplayNameAR = "باقة " + offeringId,
                PaymentType = paymentType, Price = price, IsActive = true, IsNewUserPlan = newUsers, IsDataPlan = data, PlanDetailsEN = "Only {price} a month"
            };
        }

        // Primary plans

        [Fact]
        public async Task PrimaryPlanBackOfficeKeepsOneLivePlanPerOfferingAndDeletesSoftly()
        {
            // Checks that one offering ID holds at most one live plan, that updates show up in
            // every read path, and that delete hides the plan without freeing its ID for reuse.
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetPrimaryPlanService();
            string offeringId = NewNumber();

            // The first plan for this offering; its Id is used after deletion to prove that a
            // later plan gets a new row.
            var created = await service.Create(Plan(offeringId, PaymentType.Prepaid, 50));
            // A second plan on the same offering is refused even with a different payment type and
            // price, so the uniqueness check is on the offering alone.
            var duplicate = await Assert.ThrowsAsync<KSAException>(() => service.Create(Plan(offeringId, PaymentType.Postpaid, 60)));
            Assert.Equal(KSAExceptionCode.Plan.PlanAlreadyExists, duplicate.Code);

            // The update carries the same offering ID and switches the plan to postpaid at 75.
            var update = new UpdatePrimaryPlanRequest { Id = created.Id, OfferingId = offeringId, DisplayNameEN = "Smart", PaymentType = PaymentType.Postpaid, Price = 75, IsActive = true, PlanDetailsEN = "Now {price}" };
            await service.Update(update);
            // Reads back the display name, the price and the payment type through three lookups
            // (by id, by offering, and by id with a language), so all three see the update.
            Assert.Equal(("Smart", 75m, PaymentType.Postpaid), ((await service.GetPlanDetails(created.Id)).DisplayNameEN, (await service.GetPlanDetailsByOfferingId(offeringId)).Price, (await service.GetPlanDetails(created.Id, ServiceLanguage.English)).Plan.PaymentType));
            // Passing null as the second argument still yields the details text with the
            // placeholder replaced by the currency and the updated price.
            Assert.Equal("Now SAR 75", (await service.GetPrimaryPlanDetails(created.Id, null, ServiceLanguage.English)).PrimaryPlanDetails);
            // Search by offering ID filters the grid; Contains is used because other rows may
            // share the prefix.
            Assert.Contains((await service.GetAll(new PrimaryPlanParameters { Search = offeringId })).Items, p => p.Id == created.Id);

            // After delete the plan disappears from the grid, from detail reads and from updates,
            // each with PlanNotFound, while a new plan on the same offering is then accepted.
            await service.Delete(created.Id);
            Assert.DoesNotContain((await service.GetAll(new PrimaryPlanParameters { Search = offeringId })).Items, p => p.Id == created.Id);
            Assert.Equal(KSAExceptionCode.Plan.PlanNotFound, (await Assert.ThrowsAsync<KSAException>(() => service.GetPlanDetails(created.Id))).Code);
            Assert.Equal(KSAExceptionCode.Plan.PlanNotFound, (await Assert.ThrowsAsync<KSAException>(() => service.Update(update))).Code);
            // Once deleted, its offering may be taken by a new plan.
            Assert.NotEqual(created.Id, (await service.Create(Plan(offeringId, PaymentType.Prepaid, 50))).Id);
        }

        /// <summary>
        /// Checks the plan lists a line is shown: which plan is marked current, onboarding order
        /// and language, opposite payment types, the current subscription, and balance-based
        /// recharge amounts.
        /// </summary>
        [Fact]
        public async Task PrimaryPlansForALineMarkItsOwnAndPriceItsChanges()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetPrimaryPlanService();
            // Converts the subscriber's balance into SAR; the balance below is given in store
            // units.
            await EnsureSetting(scope.ServiceProvider, SettingsType.Huawei_Sar_To_Huawei_Point_Conversion_Factor, "10000");
            // Four offerings owned by this test: the line's current prepaid plan, a cheaper
            // prepaid one, a postpaid one, and a prepaid data plan.
            string current = NewNumber(), prepaid = NewNumber(), postpaid = NewNumber(), data = NewNumber();
            await service.Create(Plan(current, PaymentType.Prepaid, 30, newUsers: true));
            await service.Create(Plan(prepaid, PaymentType.Prepaid, 20, newUsers: true));
            await service.Create(Plan(postpaid, PaymentType.Postpaid, 120));
            await service.Create(Plan(data, PaymentType.Prepaid, 40, newUsers: true, data: true));
            // The plan lists also need each offering to exist in the sales-app store; without
            // these entries the plans would not be returned.
            foreach (var offering in new[] { current, prepaid, postpaid, data })
                SalesAppStandIn.Plans[offering] = new SalesAppStandIn.Offering { Id = offering, NameEn = "Plan " + offering };
            string number = NewNumber();
            // The line starts on the "current" offering, so that plan must be flagged as the
            // current one.
            var subscriber = Seed(number, current);
            // With a factor of 10000, a balance of 500000 reads as 50 SAR in the checks below.
            subscriber.Balance = 500000;

            var mine = new[] { current, prepaid, postpaid, data };
            // The number is passed with the "966" prefix here and without it elsewhere; both forms
            // reach the same subscriber.
            var available = (await service.GetAvailablePrimaryPlans("966" + number, ServiceLanguage.English)).Items.Where(p => mine.Contains(p.OfferingId)).ToList();
            // Filtering to this test's offerings leaves all four, so the available list ignores
            // payment type and the data flag for an existing line.
            Assert.Equal(4, available.Count);
            Assert.Equal(current, available.Single(p => p.IsCurrentPlan).OfferingId);

            // Onboarding is asked for prepaid plans in Arabic, with no line involved.
            var onboarding = await service.GetOnboardingPrimaryPlans(new OnBoardingPrimaryPlanRequest { PaymentType = PaymentType.Prepaid }, ServiceLanguage.Arabic);
            // Only the two prepaid non-data new-user plans appear, the 20 one before the 30 one;
            // the postpaid plan and the data plan are absent.
            Assert.Equal(new[] { prepaid, current }, onboarding.Items.Where(p => mine.Contains(p.OfferingId)).Select(p => p.OfferingId));
            // The Arabic request returns the Arabic display name built by Plan.
            Assert.Equal("باقة " + prepaid, onboarding.Items.First(p => p.OfferingId == prepaid).DisplayName);

            // The line is prepaid, so every plan offered for switching payment type is postpaid,
            // including this test's postpaid plan.
            var opposite = (await service.GetOppositePaymentTypePrimaryPlans(number, ServiceLanguage.English)).Items;
            Assert.All(opposite, p => Assert.Equal(PaymentType.Postpaid, p.PaymentType));
            Assert.Contains(opposite, p => p.OfferingId == postpaid);

            // The price comes from the stored plan (30), while the expire string comes from the
            // subscriber's offering as seeded.
            var subscription = await service.GetPrimaryPlanClientSubscribtion(number, ServiceLanguage.English);
            Assert.Equal((current, 30m, "20270101000000"), (subscription.OfferingId, subscription.Price, subscription.ExpireDate));

            // Worked case: a balance of 50 against the 20 prepaid plan needs no recharge, and the
            // balance comes back as 50.
            var cheap = await service.GetClientBalanceDetail(number, prepaid, null, ServiceLanguage.English);
            Assert.Equal((50m, false), (cheap.Balance, cheap.IsNeedRecharge));
            // Worked case: switching to the 120 postpaid plan with 50 in balance leaves 120 - 50 =
            // 70 to recharge.
            var change = await service.GetChangePaymentTypeOrderDetails(number, postpaid, ServiceLanguage.English);
            Assert.Equal((PaymentType.Prepaid, PaymentType.Postpaid, 70m, true), (change.CurrentPaymentType, change.NewPaymentType, change.AmountToRecharge, change.IsNeedRecharge));
            // A target with the line's own payment type is refused with CanNotBeSwitched.
            var same = await Assert.ThrowsAsync<KSAException>(() => service.GetChangePaymentTypeOrderDetails(number, prepaid, ServiceLanguage.English));
            Assert.Equal(KSAExceptionCode.ChangePaymentType.CanNotBeSwitched, same.Code);
        }

        // Promo offers

        private static async Task<SecondaryPlan> AddOn(IServiceProvider services, decimal price)
        {
            // Adds a data add-on straight through the repository, so the promo service finds a
            // secondary plan with this offering ID and price.
            string offeringId = NewNumber();
            return await services.GetSecondaryPlanRepository().Add(new SecondaryPlan { OfferingId = offeringId, OfferingName = "Addon " + offeringId, DisplayNameEN = "Addon " + offeringId, Price = price, PlanType = PlanType.Data });
        }

        /// <summary>
        /// Builds a promotion over the given offerings that started a day ago and ends in 30 days,
        /// so it is running when the test applies it. A null code makes it a targeted offer instead
        /// of a promo code.
        /// </summary>
        private static InsertPromotionRequest Promotion(string code, decimal discount, params string[] offeringIds)
        {
            return new InsertPromotionRequest { Code = code, OfferingIds = offeringIds.ToList(), DiscountPercentage = discount, Validity = 3, StartDate = DateTime.UtcNow.AddDays(-1), EndDate = DateTime.UtcNow.AddDays(30) };
        }

        /// <summary>
        /// Checks the promo-code life cycle for one line: apply shows prices without committing,
        /// redeem commits once, buying without the code drops a redeemed offer, and use ends the
        /// code for that line.
        /// </summary>
        [Fact]
        public async Task PromoCodeIsAppliedRedeemedAndUsedOncePerLine()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetPromoOffersService();
            var small = await AddOn(scope.ServiceProvider, 50);
            var big = await AddOn(scope.ServiceProvider, 100);
            string code = "SAVE" + NewNumber(), number = NewNumber();
            // The code is stored in lower case and applied below in its original case, so code
            // matching ignores case.
            await service.AddPromotions(Promotion(code.ToLowerInvariant(), 20, small.OfferingId, big.OfferingId));

            // The client id passed is 1; the line is given by its number in the request.
            var applied = await service.ApplyPromoCode(new RedeemPromoCodeRequest { PromoCode = code, PhoneNumber = number }, 1, ServiceLanguage.English);
            // Worked case: 20% off 50 and 100 gives 40 and 80.
            Assert.Equal(new[] { 40m, 80m }, applied.Offers.Select(o => o.DiscountedPrice).OrderBy(p => p));
            // Applying alone commits nothing: the line still has no discount on the small add-on.
            Assert.Equal(0, await service.GetPromoDiscount(number, small.OfferingId));

            // Redeemed with the "966" prefix; later calls without it still find the redemption.
            await service.RedeemCode(new RedeemPromoCodeRequest { PromoCode = code, PhoneNumber = "966" + number }, 1);
            // Redeeming creates one offer per offering the code covers, two here.
            Assert.Equal(2, (await service.GetOffers(1, number, ServiceLanguage.English)).Offers.Count);
            // After redeeming, the small add-on carries the 20% discount.
            Assert.Equal(20, await service.GetPromoDiscount(number, small.OfferingId));
            // A second redeem by the same line fails with PromoCodeAlreadyRedeemed.
            var again = await Assert.ThrowsAsync<KSAException>(() => service.RedeemCode(new RedeemPromoCodeRequest { PromoCode = code, PhoneNumber = number }, 1));
            Assert.Equal(KSAExceptionCode.PromoOffers.PromoCodeAlreadyRedeemed, again.Code);

            // Buying the small add-on without the code drops its redeemed offer; the code is then used on the big one.
            await service.DeleteRedeemedPromo(1, number, small.OfferingId);
            // The discount on the small add-on is gone once its redeemed offer is deleted.
            Assert.Equal(0, await service.GetPromoDiscount(number, small.OfferingId));
            // Validation returns the log entry that CompleteChangeOfferingForPromo needs, carrying
            // the discount for the chosen offering.
            var log = await service.ValidatePromoForChangeOffering(1, number, code, big.OfferingId);
            Assert.Equal(20, log.DiscountPercentage);
            await service.CompleteChangeOfferingForPromo(new ChangeOfferingRequest { PhoneNumber = number, NewOfferId = big.OfferingId }, log);
            // Completing the change consumes the line's remaining redeemed offers.
            Assert.Empty((await service.GetOffers(1, number, ServiceLanguage.English)).Offers);
            // Once used, validation for this line fails with PromoCodeAlreadyUsed.
            var used = await Assert.ThrowsAsync<KSAException>(() => service.ValidatePromoForChangeOffering(1, number, code, big.OfferingId));
            Assert.Equal(KSAExceptionCode.PromoOffers.PromoCodeAlreadyUsed, used.Code);

            // Another line may still use the code straight away, without redeeming it first.
            string other = NewNumber();
            // Client 2 validates the code directly; no redeem step is needed before use.
            var direct = await service.ValidatePromoForChangeOffering(2, other, code, small.OfferingId);
            await service.CompleteChangeOfferingForPromo(new ChangeOfferingRequest { PhoneNumber = other, NewOfferId = small.OfferingId }, direct);
            // After completion the code is used for this line too, so a second validation fails.
            Assert.Equal(KSAExceptionCode.PromoOffers.PromoCodeAlreadyUsed, (await Assert.ThrowsAsync<KSAException>(() => service.ValidatePromoForChangeOffering(2, other, code, small.OfferingId))).Code);

            // A code over several offerings gives the discount of the offering taken, and none for an offering it leaves out.
            string several = "TWO" + NewNumber(), third = NewNumber();
            // Two promotions share one code, each over a single offering with its own discount.
            await service.AddPromotions(Promotion(several, 20, small.OfferingId));
            await service.AddPromotions(Promotion(several, 30, big.OfferingId));
            await service.RedeemCode(new RedeemPromoCodeRequest { PromoCode = several, PhoneNumber = third }, 3);
            var taken = await service.ValidatePromoForChangeOffering(3, third, several, big.OfferingId);
            // Validating for the big offering picks the 30% promotion, not the 20% one.
            Assert.Equal((big.OfferingId, 30m), (taken.SecondaryOfferingId, taken.DiscountPercentage.Value));
            // An offering none of the code's promotions covers gives PromoCodeNotValid.
            Assert.Equal(KSAExceptionCode.PromoOffers.PromoCodeNotValid, (await Assert.ThrowsAsync<KSAException>(() => service.ValidatePromoForChangeOffering(3, third, several, "none"))).Code);
        }

        /// <summary>
        /// Checks offers targeted at one number and the input checks on adding promotions.
        /// </summary>
        [Fact]
        public async Task OfferForOneNumberIsUsedOnceAndPromotionsAreChecked()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetPromoOffersService();
            var addOn = await AddOn(scope.ServiceProvider, 30);
            string number = NewNumber();
            // A null code with a list of MSISDNs makes a 50% offer for that one number, stored
            // with the "966" prefix.
            var offer = Promotion(null, 50, addOn.OfferingId);
            offer.Msisdns = new List<string> { "966" + number };
            await service.AddPromotions(offer);

            // The number without the prefix still matches the targeted offer.
            Assert.Equal(50, (await service.ValidateOfferForChangeOffering(1, number, addOn.OfferingId)).DiscountPercentage);
            // Any other number has no offer and gets Offer.NotFound.
            Assert.Equal(KSAExceptionCode.Offer.NotFound, (await Assert.ThrowsAsync<KSAException>(() => service.ValidateOfferForChangeOffering(1, NewNumber(), addOn.OfferingId))).Code);
            // Completing the change uses the offer up for this number.
            await service.CompleteChangeSuppOfferingForOffer(new ChangeOfferingRequest { PhoneNumber = number, NewOfferId = addOn.OfferingId }, 1);
            // After use the same number is no longer eligible.
            Assert.Equal(KSAExceptionCode.Offer.IsNotEligible, (await Assert.ThrowsAsync<KSAException>(() => service.ValidateOfferForChangeOffering(1, number, addOn.OfferingId))).Code);

            // A discount of 150% is refused with InvalidDiscount.
            Assert.Equal(KSAExceptionCode.General.InvalidDiscount, (await Assert.ThrowsAsync<KSAException>(() => service.AddPromotions(Promotion("X" + number, 150, addOn.OfferingId)))).Code);
            // An offering ID with no secondary plan is refused with OfferingIdNonExisting.
            Assert.Equal(KSAExceptionCode.SupplementaryOffering.OfferingIdNonExisting, (await Assert.ThrowsAsync<KSAException>(() => service.AddPromotions(Promotion("X" + number, 10, "missing")))).Code);
            var expired = Promotion("OLD" + number, 10, addOn.OfferingId);
            expired.EndDate = DateTime.UtcNow.AddMinutes(-1);
            expired.StartDate = DateTime.UtcNow.AddDays(-10);
            // A promotion whose end time has passed is still accepted when added.
            await service.AddPromotions(expired);
            // Applying the expired code fails with PromoCodeNotValid, so the end time is checked
            // at apply time.
            var invalid = await Assert.ThrowsAsync<KSAException>(() => service.ApplyPromoCode(new RedeemPromoCodeRequest { PromoCode = "OLD" + number, PhoneNumber = number }, 1, ServiceLanguage.English));
            Assert.Equal(KSAExceptionCode.PromoOffers.PromoCodeNotValid, invalid.Code);
        }

        // Plan categories and hero packages

        private static async Task<Attachment> Image(IServiceProvider services, AttachmentCategory category, ServiceLanguage language)
        {
            // Adds an attachment row in the given category and language through the repository;
            // the GUID makes its file name and URL unique.
            var guid = Guid.NewGuid();
            return await services.GetAttachmentRepository().Add(new Attachment(guid + ".png", guid, ".png", "http://127.0.0.1/" + guid + ".png", category, language), 1);
        }

        /// <summary>
        /// Checks that a category links its English and Arabic images, moves the link to a new
        /// image on update, and leaves everything unchanged when an update names an image that does
        /// not exist.
        /// </summary>
        [Fact]
        public async Task PlanCategoryTakesItsImagesAndSwapsThemInOneTransaction()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetPlanCategoryService();
            var attachments = scope.ServiceProvider.GetAttachmentRepository();
            var english = await Image(scope.ServiceProvider, AttachmentCategory.CreateCategory, ServiceLanguage.English);
            var arabic = await Image(scope.ServiceProvider, AttachmentCategory.CreateCategory, ServiceLanguage.Arabic);

            // The request passes attachment ids; the response already carries the attachments'
            // URLs.
            var category = await service.Create(new CreatePlanCategoryRequest { NameEN = "Social", NameAR = "تواصل", ImageIdEN = english.Id, ImageIdAR = arabic.Id });
            Assert.Equal((english.FileUrl, arabic.FileUrl), (category.ImageUrlEN, category.ImageUrlAR));
            // Creating the category records the category id on the attachment itself.
            Assert.Equal(category.Id, (await attachments.Find(english.Id)).PlanCategoryId);

            var newArabic = await Image(scope.ServiceProvider, AttachmentCategory.CreateCategory, ServiceLanguage.Arabic);
            // The Arabic image is replaced while the English one is kept.
            await service.Update(new UpdatePlanCategoryRequest { Id = category.Id, NameEN = "Social media", ImageIdEN = english.Id, ImageIdAR = newArabic.Id });
            var read = await service.Get(category.Id);
            Assert.Equal(("Social media", newArabic.FileUrl, english.FileUrl), (read.NameEN, read.ImageUrlAR, read.ImageUrlEN));
            // The replaced image's category link is cleared; the new image takes it.
            Assert.Null((await attachments.Find(arabic.Id)).PlanCategoryId);
            Assert.Equal(category.Id, (await attachments.Find(newArabic.Id)).PlanCategoryId);

            // An id no attachment has makes the update fail with Attachment.InvalidId.
            var missingImage = await Assert.ThrowsAsync<KSAException>(() => service.Update(new UpdatePlanCategoryRequest { Id = category.Id, NameEN = "Lost", ImageIdAR = int.MaxValue }));
            Assert.Equal(KSAExceptionCode.Attachment.InvalidId, missingImage.Code);
            // The name from the failed update was not saved, so the rename and the image swap
            // commit together or not at all.
            Assert.Equal("Social media", (await service.Get(category.Id)).NameEN);

            Assert.Contains((await service.GetAll(new PlanCategoryParameters { Search = "Social media" })).Items, c => c.Id == category.Id);
            // After delete, the same id reads as InvalidCategoryId, while id 0 is refused earlier
            // with InvalidCategory.
            await service.Delete(category.Id);
            Assert.Equal(KSAExceptionCode.Plan.InvalidCategoryId, (await Assert.ThrowsAsync<KSAException>(() => service.Get(category.Id))).Code);
            Assert.Equal(KSAExceptionCode.Plan.InvalidCategory, (await Assert.ThrowsAsync<KSAException>(() => service.Get(0))).Code);
            // The detached-attachments job reads the whole table: leave none behind.
            foreach (var attachment in new[] { english, arabic, newArabic })
                await attachments.Delete(attachment);
        }

        /// <summary>
        /// Checks hero packages: both titles are required, an image is linked on create, updates
        /// keep fields they omit, and only active packages reach the app list.
        /// </summary>
        [Fact]
        public async Task HeroPackagesNeedBothTitlesAndOnlyActiveOnesReachTheApp()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetHeroPackageService();
            var image = await Image(scope.ServiceProvider, AttachmentCategory.HeroPackage, ServiceLanguage.English);

            // An Arabic title missing gives HeroPackageRequiredFields.
            var untitled = await Assert.ThrowsAsync<KSAException>(() => service.Create(new CreateHeroPackageRequest { TitleEN = "Summer" }));
            Assert.Equal(KSAExceptionCode.HeroPackage.HeroPackageRequiredFields, untitled.Code);
            var shown = await service.Create(new CreateHeroPackageRequest { TitleEN = "Summer", TitleAR = "الصيف", ImageIdEn = image.Id, Price = 99 });
            Assert.Equal(image.FileUrl, shown.HeroPackage.ImageUrlEn);
            // The attachment records the package id, and the detached-attachments query no longer
            // returns it.
            Assert.Equal(shown.HeroPackage.Id, (await scope.ServiceProvider.GetAttachmentRepository().Find(image.Id)).HeroPackageId);
            Assert.DoesNotContain(await scope.ServiceProvider.GetAttachmentRepository().GetDetachedAttachments(), a => a.Id == image.Id);
            // A package with no image is accepted.
            var hidden = await service.Create(new CreateHeroPackageRequest { TitleEN = "Winter", TitleAR = "الشتاء", Price = 49 });

            // An update keeps the titles it is not given and may switch the package off.
            await service.Update(new UpdateHeroPackageRequest { Id = hidden.HeroPackage.Id, DescriptionEN = "Cold deals", Price = 39, IsActive = false });
            var stored = (await service.Get(hidden.HeroPackage.Id)).HeroPackage;
            Assert.Equal(("Winter", "Cold deals", 39m, false), (stored.TitleEN, stored.DescriptionEN, stored.Price, stored.IsActive));

            // The Arabic list returns the Arabic title and leaves out the switched-off package.
            var active = (await service.GetActive(ServiceLanguage.Arabic)).Items.ToList();
            Assert.Contains(active, p => p.Id == shown.HeroPackage.Id && p.Title == "الصيف");
            Assert.DoesNotContain(active, p => p.Id == hidden.HeroPackage.Id);
            // The list just read is cached: a deleted package must drop out of it at once.
            await service.Delete(shown.HeroPackage.Id);
            Assert.DoesNotContain((await service.GetActive(ServiceLanguage.Arabic)).Items, p => p.Id == shown.HeroPackage.Id);

            // After delete, reading the package gives HeroPackageNotAddedYet; the image row is
            // removed by the test itself.
            await service.Delete(hidden.HeroPackage.Id);
            Assert.Equal(KSAExceptionCode.HeroPackage.HeroPackageNotAddedYet, (await Assert.ThrowsAsync<KSAException>(() => service.Get(hidden.HeroPackage.Id))).Code);
            await scope.ServiceProvider.GetAttachmentRepository().Delete(image);
        }

        // Free units

        [Fact]
        public async Task FreeUnitsAreKeptOncePerBssTypeAndListedWithTheirMeasureUnit()
        {
            // Checks free units: one per BSS type id after trimming, clashes on create and update,
            // the joined measure-unit name in the list, and delete.
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetFreeUnitService();
            // Added through its repository so the free unit has a measure unit to join to in the
            // list view.
            var unit = await scope.ServiceProvider.GetRequiredService<IMeasureUnitRepository>().Add(new MeasureUnit { UnitCode = "MB", NameEN = "Megabyte", NameAR = "ميغابايت" });
            string typeId = "C_" + NewNumber();

            // The type id is sent with spaces around it and stored trimmed.
            var created = await service.Create(new CreateFreeUnitRequest { TypeId = " " + typeId + " ", TypeName = "Data", NameEN = "Data", MeasureUnitId = unit.Id, Division = 1024 });
            Assert.Equal(typeId, created.TypeId);
            // A second create with the same trimmed type id fails with FreeUnitAlreadyExist, even
            // with no other fields.
            var duplicate = await Assert.ThrowsAsync<KSAException>(() => service.Create(new CreateFreeUnitRequest { TypeId = typeId }));
            Assert.Equal(KSAExceptionCode.FreeUnit.FreeUnitAlreadyExist, duplicate.Code);

            // The second unit's type id starts with the first one's, so a search for the first
            // finds both.
            var other = await service.Create(new CreateFreeUnitRequest { TypeId = typeId + "_2", Division = 1 });
            // Renaming the second unit to the first one's type id is refused the same way.
            var clash = await Assert.ThrowsAsync<KSAException>(() => service.Update(new UpdateFreeUnitRequest { Id = other.Id, TypeId = typeId }));
            Assert.Equal(KSAExceptionCode.FreeUnit.FreeUnitAlreadyExist, clash.Code);
            // The unit may keep its own type id while other fields change.
            await service.Update(new UpdateFreeUnitRequest { Id = created.Id, TypeId = typeId, NameEN = "Local data", MeasureUnitId = unit.Id, Division = 1000, IsUnlimited = true });

            var listed = (await service.GetAll(new FreeUnitViewParameters { Search = typeId })).Items.ToList();
            Assert.Equal(2, listed.Count);
            var view = listed.Single(v => v.Id == created.Id);
            // The view joins the measure unit's English name and reflects the updated division and
            // unlimited flag.
            Assert.Equal(("Local data", "Megabyte", 1000L, true), (view.NameEN, view.MeasureUnitNameEN, view.Division, view.IsUnlimited));
            // GetTotals over the same search counts the same two rows.
            Assert.Equal(2, (await service.GetTotals(new FreeUnitViewParameters { Search = typeId })).Count);

            await service.Delete(other.Id);
            // A deleted unit reads as FreeUnitNotFound.
            var gone = await Assert.ThrowsAsync<KSAException>(() => service.Get(other.Id));
            Assert.Equal(KSAExceptionCode.FreeUnit.FreeUnitNotFound, gone.Code);
        }

        // Plan tags

        [Fact]
        public async Task PlanTagKeepsItsCategoriesInStepOnUpdate()
        {
            // Checks that a tag's category links are replaced as a set on update and that the tag
            // reads back the new set.
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetPlanTagService();
            var categories = scope.ServiceProvider.GetPlanCategoryRepository();
            // Categories are added straight through the repository; the tag links to them by id.
            var social = await categories.Add(new PlanCategory { NameEN = "Social", NameAR = "تواصل" });
            var video = await categories.Add(new PlanCategory { NameEN = "Video", NameAR = "فيديو" });
            var music = await categories.Add(new PlanCategory { NameEN = "Music", NameAR = "موسيقى" });

            // The order of ids is not fixed, so both sides are sorted before comparing.
            var tag = await service.Create(new CreatePlanTagRequest { NameEN = "Best", NameAR = "الأفضل", PlanType = PlanType.Data, Sorting = 2, CategoryIdList = new List<int> { social.Id, video.Id } });
            Assert.Equal(new[] { social.Id, video.Id }, tag.Categories.Select(c => c.PlanCategoryId).OrderBy(i => i));

            // The update drops Social, keeps Video and adds Music, and turns IsPackage on.
            await service.Update(new UpdatePlanTagRequest { Id = tag.Id, NameEN = "Top", PlanType = PlanType.Data, IsPackage = true, CategoryIdList = new List<int> { video.Id, music.Id } });
            var read = await service.Get(tag.Id);
            Assert.Equal(("Top", true), (read.NameEN, read.IsPackage));
            // The update drops the cached categories, so the tag reads back the new set, as the table holds it.
            Assert.Equal(new[] { video.Id, music.Id }.OrderBy(i => i), read.Categories.Select(c => c.PlanCategoryId).OrderBy(i => i));
            // The link table itself holds exactly Music and Video after the update.
            var stored = await scope.ServiceProvider.GetPlanCategoryTagRepository().GetCategoriesByTagId(tag.Id);
            Assert.Equal(new[] { "Music", "Video" }, stored.Select(c => c.NameEN).OrderBy(n => n));

            Assert.Contains((await service.GetAll(new PlanTagParameters())).Items, t => t.Id == tag.Id);
            await service.Delete(tag.Id);
            var missing = await Assert.ThrowsAsync<KSAException>(() => service.Get(tag.Id));
            Assert.Equal(KSAExceptionCode.Plan.TagNotFound, missing.Code);
            // A request with no id fails with TagIdRequired before any lookup.
            var noId = await Assert.ThrowsAsync<KSAException>(() => service.Update(new UpdatePlanTagRequest()));
            Assert.Equal(KSAExceptionCode.Plan.TagIdRequired, noId.Code);
        }

        // Client's current plan

        [Fact]
        public async Task ClientCurrentPlanTakesTheBssFreeUnitDatesAndIsUpdatedInPlace()
        {
            // Checks that a line's current plan takes its dates from the BSS offering and that the
            // plan row is updated in place.
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetClientPlanService();
            string number = NewNumber();
            // The offering id "3001" is used only as a BSS offering here; no primary plan row is
            // made for it.
            var subscriber = Seed(number, "3001");
            lock (HuaweiStandIn.Store)
            {
                // A free unit on the subscriber is what lets the plain update find the offering's
                // dates.
                subscriber.FreeUnits["C_DATA"] = 1024;
            }

            // The plain update returns true when it finds the free unit.
            Assert.True(await service.UpdateClientCurrentPlan(number, "3001"));
            var plan = await scope.ServiceProvider.GetRequiredService<ICurrentClientPlanRepository>().GetClientPlanByPhoneNumber(number);
            // The compact effective and expire strings set by Seed are stored as the plan's dates.
            Assert.Equal((new DateTime(2026, 1, 1), new DateTime(2027, 1, 1)), (plan.EffectiveDate, plan.ExpiryDate));

            // A plan the BSS holds no free unit for: the plain update reports failure, the blue update falls back to the fixed dates.
            Assert.False(await service.UpdateClientCurrentPlan(number, "3002"));
            // The update with a null third argument keeps the same row id and switches its
            // offering.
            var updated = await service.UpdateCurrentClientPlan(number, "3002", null);
            Assert.Equal((plan.Id, "3002", new DateTime(2037, 1, 1)), (updated.Id, updated.OfferingId, updated.ExpiryDate));
            // A null offering makes this update throw.
            await Assert.ThrowsAsync<KSAException>(() => service.UpdateCurrentClientPlan(number, null, null));
        }

        // Secondary plans

        private static async Task<SecondaryPlan> ActiveAddOn(IServiceProvider services, PlanType planType)
        {
            // Adds an active add-on through the repository with a 30-day validity and a price of
            // 20, then drops cached plan lists.
            string offeringId = NewNumber();
            var addOn = await services.GetSecondaryPlanRepository().Add(new SecondaryPlan
            {
                OfferingId = offeringId, OfferingName = "Addon " + offeringId, DisplayNameEN = "Addon " + offeringId, DisplayNameAR = "إضافة", Price = 20, ValidityPeriod = 30,
                PlanType = planType, OfferingStatus = OfferingStatus.Active, IsActive = true, ExpirationDate = DateTime.UtcNow.AddYears(1)
            });
            // Stored past the service, so the plan lists other tests cached are dropped.
            ((MemoryCache)services.GetRequiredService<IMemoryCache>()).Compact(1.0);
            // Price 20 and validity 30 reach the retention view as the title, plan id and "30
            // Days".
            return addOn;
        }

        /// <summary>
        /// Checks that a secondary plan takes its name and price from the sales app and that its
        /// tags are replaced as a set on update.
        /// </summary>
        [Fact]
        public async Task SecondaryPlanTakesNameAndPriceFromTheSalesAppAndKeepsItsTagsInStep()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetSecondaryPlanService();
            // Worked case: with a conversion rate of 10000, a one-time cost of 250000 in the sales
            // app becomes a price of 25.
            await EnsureSetting(scope.ServiceProvider, SettingsType.ConversionRate, "10000");
            string offeringId = NewNumber();
            SalesAppStandIn.Addons[offeringId] = new SalesAppStandIn.Offering { Id = offeringId, NameEn = "Data 5GB", OneTimeCost = 250000 };
            var tags = scope.ServiceProvider.GetPlanTagRepository();
            var hot = await tags.Add(new PlanTag { NameEN = "Hot", PlanType = PlanType.Data });
            var cold = await tags.Add(new PlanTag { NameEN = "Cold", PlanType = PlanType.Data });

            // Only the English display name and one tag are given; the offering name comes from
            // the sales app.
            var created = await service.Create(new CreateSecondaryPlanRequest { OfferingId = offeringId, PlanType = PlanType.Data, DisplayNameEN = "5GB", PlanTagIdList = new List<int> { hot.Id } });
            Assert.Equal(("Data 5GB", 25m, hot.Id), (created.Plan.OfferingName, created.Plan.Price, Assert.Single(created.PlanTagIdList)));
            // The tag list is replaced, not added to: only Cold remains.
            await service.Update(new UpdateSecondaryPlanRequest { Id = created.Plan.Id, PlanType = PlanType.Data, DisplayNameEN = "Five GB", PlanTagIdList = new List<int> { cold.Id } });
            var read = await service.GetPlanDetails(created.Plan.Id);
            Assert.Equal(("Five GB", cold.Id), (read.Plan.DisplayNameEN, Assert.Single(read.PlanTagIdList)));
            Assert.Contains((await service.GetAllPlans(new SecondaryPlanParameters { Search = offeringId }, false, PlanType.Data)).Items, p => p.Id == created.Plan.Id);
            // Asking the roaming-only list for data plan types is refused with the code the test
            // casts from a number.
            var roamingOnly = await Assert.ThrowsAsync<KSAException>(() => service.GetAllPlans(new SecondaryPlanParameters { PlanTypes = new[] { PlanType.Data } }, true));
            Assert.Equal((KSAExceptionCode.Plan)260006, roamingOnly.Code);

            await service.Delete(created.Plan.Id);
            // After delete, lookup by offering returns null and the plan drops out of the list.
            Assert.Null(await service.GetPlanByOfferId(offeringId));
            Assert.DoesNotContain((await service.GetAllPlans(new SecondaryPlanParameters { Search = offeringId }, false, PlanType.Data)).Items, p => p.Id == created.Plan.Id);
            // An offering the sales app does not have gives SupplementaryOffering.NotFound.
            var unknown = await Assert.ThrowsAsync<KSAException>(() => service.Create(new CreateSecondaryPlanRequest { OfferingId = NewNumber(), PlanType = PlanType.Data }));
            Assert.Equal(KSAExceptionCode.SupplementaryOffering.NotFound, unknown.Code);
        }

        /// <summary>
        /// Checks which add-ons a line is shown: data add-ons on sale in the sales app, add-ons for
        /// a given primary plan, roaming add-ons, and one retention add-on for a segment until the
        /// line takes it.
        /// </summary>
        [Fact]
        public async Task LineIsShownTheActiveAddOnsOnSaleAndOneRetentionOfferPerPeriod()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var service = services.GetSecondaryPlanService();
            // Both price-factor settings must exist before plans are priced.
            await EnsureSetting(services, SettingsType.HuaweiModelToPriceFactor, "10000");
            await EnsureSetting(services, SettingsType.ConversionRate, "10000");
            string primary = NewNumber(), number = NewNumber(), onSaleId = NewNumber();
            await services.GetPrimaryPlanService().Create(Plan(primary, PaymentType.Prepaid, 50));
            // Made in the back office from the sales app's add-on on sale.
            SalesAppStandIn.Addons[onSaleId] = new SalesAppStandIn.Offering { Id = onSaleId, NameEn = "Addon " + onSaleId, ExpireDate = DateTime.UtcNow.AddYears(1) };
            // Created through the service so its fields come from the sales-app entry just added.
            var onSale = (await service.Create(new CreateSecondaryPlanRequest { OfferingId = onSaleId, PlanType = PlanType.Data, DisplayNameEN = "On sale", IsActive = true })).Plan;
            // Never registered in the sales app, so the on-sale list must leave it out.
            var notOnSale = await ActiveAddOn(services, PlanType.Data);
            var roaming = await ActiveAddOn(services, PlanType.Roaming);
            // Sales-app entries are rebuilt for the on-sale and roaming add-ons, but not for the
            // one not on sale.
            foreach (var addOn in new[] { onSale, roaming })
                SalesAppStandIn.Addons[addOn.OfferingId] = new SalesAppStandIn.Offering { Id = addOn.OfferingId, NameEn = addOn.OfferingName };
            var subscriber = Seed(number, primary);
            ((MemoryCache)services.GetRequiredService<IMemoryCache>()).Compact(1.0);

            // The third argument is true; the result holds the on-sale add-on and not the other
            // one.
            var data = (await service.GetAvailableSecondaryPlans("966" + number, ServiceLanguage.English, true)).Items.Select(p => p.OfferingId).ToList();
            Assert.Contains(onSale.OfferingId, data);
            Assert.DoesNotContain(notOnSale.OfferingId, data);
            // Listing by primary plan does not check the sales app, so the add-on not on sale is
            // included.
            var forPlan = (await service.GetAvailableSecondaryPlansByPrimaryPlan(new PrimaryPlan { OfferingId = primary, IsDataPlan = true }, ServiceLanguage.English)).Items.Select(p => p.OfferingId).ToList();
            Assert.Contains(notOnSale.OfferingId, forPlan);
            // Roaming add-ons are listed; data add-ons are not.
            var roamingPlans = (await service.GetAvailableRoamingPlans(number, null, ServiceLanguage.English)).Items.Select(p => p.OfferingId).ToList();
            Assert.Equal((true, false), (roamingPlans.Contains(roaming.OfferingId), roamingPlans.Contains(onSale.OfferingId)));

            // A line holding a segment's offering is offered its retention add-on until it takes one.
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), PhoneNumber = number });
            var retention = await ActiveAddOn(services, PlanType.Data);
            string segment = NewNumber();
            lock (HuaweiStandIn.Store)
            {
                // Holding the segment offering is what makes the line eligible for the retention
                // add-on.
                subscriber.Offerings.Add(new HuaweiOffering { OfferingId = segment, PurchaseSeq = HuaweiStandIn.Store.NextId() });
            }
            // Maps the segment offering to its retention add-on; the cache is compacted after so
            // the mapping is read fresh.
            await services.GetSegmentRetentionOfferRepository().Add(new SegmentRetentionOffer { SegmentOfferId = segment, RetentionOfferId = retention.OfferingId });
            ((MemoryCache)services.GetRequiredService<IMemoryCache>()).Compact(1.0);
            // Exactly one retention offer is returned, built from the add-on's display name and
            // validity.
            var offered = Assert.Single(await service.GetRetentionOffersAsync(number, client.Id, ServiceLanguage.English));
            Assert.Equal((retention.Id, retention.DisplayNameEN, "30 Days"), (offered.PlanId, offered.Title, offered.Validity));

            // Taking the retention add-on at a discounted price adds it to the subscriber's
            // offerings.
            await services.GetOfferService().ChangeSupplementaryOffering(new ChangeOfferingRequest { PhoneNumber = "966" + number, NewOfferId = retention.OfferingId, IsRetentionOffer = true, OfferDiscountedPrice = 10 }, client.Id);
            Assert.Contains(subscriber.Offerings, o => o.OfferingId == retention.OfferingId);
            // Once taken, no retention offer is shown for the line.
            Assert.Empty(await service.GetRetentionOffersAsync(number, client.Id, ServiceLanguage.English));
        }

        // Offers

        [Fact]
        public async Task OfferIsKeptWithItsTeaserShownInTheAppLanguageAndDeletedWithIt()
        {
            // Checks that an offer keeps its teaser image, is shown in the app language, and that
            // deleting it removes the teaser attachment.
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetOfferService();
            var teaser = await Image(scope.ServiceProvider, AttachmentCategory.OfferImage, ServiceLanguage.English);
            string title = "Double data " + NewNumber();

            // The second argument is 1 on both add and update.
            var offer = await service.AddOffer(new AddOfferRequest { TitleEN = title, TitleAR = "ضعف البيانات", ContentEN = "All month", ContentAR = "طوال الشهر", ActiveStatus = true, TeaserImageId = teaser.Id }, 1);
            Assert.Equal(teaser.FileUrl, offer.TeaserImageUrl);
            // The English content is left out of the update; only Arabic fields and the active
            // flag change.
            await service.UpdateOffer(new UpdateOfferRequest { Id = offer.Id, TitleEN = title, TitleAR = "ثلاثة أضعاف", ContentAR = "أسبوع", ActiveStatus = false, TeaserImageId = teaser.Id }, 1);
            var mobile = await service.GetOfferForMobile(offer.Id, ServiceLanguage.Arabic);
            Assert.Equal(("ثلاثة أضعاف", "أسبوع", teaser.FileUrl), (mobile.Title, mobile.Content, mobile.TeaserImageUrl));
            // The grid still lists the switched-off offer, with ActiveStatus false.
            Assert.Contains((await service.GetGrid(new OfferParameters { Search = title })).Items, o => o.Id == offer.Id && !o.ActiveStatus);

            await service.Delete(offer.Id);
            // Deleting the offer also deletes its teaser attachment row.
            Assert.Null(await scope.ServiceProvider.GetAttachmentRepository().Find(teaser.Id));
            Assert.Equal(KSAExceptionCode.Offer.NotFound, (await Assert.ThrowsAsync<KSAException>(() => service.GetOffer(offer.Id))).Code);
        }

        /// <summary>
        /// Checks plan upgrades and payment-type changes for a line against the BSS store and the
        /// change history.
        /// </summary>
        [Fact]
        public async Task LineChangesPlanAndPaymentTypeAtTheBss()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var plans = services.GetPrimaryPlanRepository();
            string current = NewNumber(), bigger = NewNumber(), postpaid = NewNumber(), number = NewNumber();
            // Two plans are stored directly; only the "bigger" plan is later registered in the
            // sales app.
            foreach (var (offering, price, type) in new[] { (current, 30m, PaymentType.Prepaid), (postpaid, 100m, PaymentType.Postpaid) })
                await plans.Add(new PrimaryPlan { OfferingId = offering, DisplayNameEN = "Plan " + offering, Price = price, PaymentType = type, IsActive = true, IsResidentPlan = true, OfferingStatus = OfferingStatus.Start, ExpirationDate = DateTime.UtcNow.AddYears(1) });
            // The plan the line upgrades to is made through the service and marked for residents,
            // like the other two.
            var made = Plan(bigger, PaymentType.Prepaid, 60);
            made.IsResidentPlan = true;
            await services.GetPrimaryPlanService().Create(made);
            ((MemoryCache)services.GetRequiredService<IMemoryCache>()).Compact(1.0);
            // Only "bigger" is on sale, so only it may be chosen as a new primary plan.
            SalesAppStandIn.Plans[bigger] = new SalesAppStandIn.Offering { Id = bigger, NameEn = "Plan " + bigger, OneTimeCost = 600000 };
            var subscriber = Seed(number, current);
            // The sales app needs a SIM record for the number before plan changes go through.
            SalesAppStandIn.Sims[number] = new SalesAppStandIn.Sim { MSISDN = number, ICCID = "89966" + number };
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), PhoneNumber = number, FirstName = "Sara", LastName = "Ali", Email = $"plans-{Guid.NewGuid():N}@example.com" });
            var offers = services.GetOfferService();

            // Moving from the 30 plan to the 60 plan is reported as an upgrade, with both prices.
            var upgrade = await offers.NewPlanSubscription(new ChangeOfferingRequest { PhoneNumber = "966" + number, NewOfferId = bigger }, client.Id, ServiceLanguage.English);
            Assert.Equal((ChangePlanStatus.Upgrade, 30m, 60m), (upgrade.ChangePlanStatus, upgrade.OldPlan.Price, upgrade.NewPlan.Price));
            // The postpaid plan is not in the sales app, so a plan change to it fails with
            // AvailablePrimaryOfferingNotExist.
            var notOnSale = await Assert.ThrowsAsync<KSAException>(() => offers.ChangePrimaryOffering(new ChangeOfferingRequest { PhoneNumber = number, NewOfferId = postpaid }, client.Id, ServiceLanguage.English, SessionTokenType.Android));
            Assert.Equal(KSAExceptionCode.Offer.AvailablePrimaryOfferingNotExist, notOnSale.Code);
            // A successful change returns a non-empty string and updates the subscriber's primary
            // offering.
            Assert.False(string.IsNullOrEmpty(await offers.ChangePrimaryOffering(new ChangeOfferingRequest { PhoneNumber = "966" + number, NewOfferId = bigger }, client.Id, ServiceLanguage.English, SessionTokenType.Android)));
            Assert.Equal(bigger, subscriber.PrimaryOfferingId);

            // Moving to the postpaid plan changes the subscriber's payment type field and writes a
            // history row.
            await offers.ChangePaymentType(new ChangePaymentTypeRequest { PhoneNumber = "966" + number, NewOfferId = postpaid }, client.Id, ServiceLanguage.English, SessionTokenType.Android);
            Assert.Equal("1", subscriber.PaymentType);
            var history = await services.GetChangePaymentTypeRepository().GetLatestByPhoneNumber(number);
            // The history records the plan held before the change (bigger) and the new one
            // (postpaid).
            Assert.Equal((bigger, postpaid), (history.OldOfferingId, history.NewOfferingId));
        }

        /// <summary>
        /// Checks that a line with an active junior line can only move to a plan that allows
        /// juniors.
        /// </summary>
        [Fact]
        public async Task ParentKeepsAPlanForJuniorsWhileAJuniorLineIsActive()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            string family = NewNumber(), single = NewNumber(), number = NewNumber(), junior = NewNumber();
            // The family plan allows one junior; the single plan allows none.
            foreach (var (offering, juniors) in new[] { (family, 1), (single, 0) })
                await services.GetPrimaryPlanRepository().Add(new PrimaryPlan { OfferingId = offering, DisplayNameEN = "Plan " + offering, Price = 50, PaymentType = PaymentType.Prepaid, IsActive = true, IsResidentPlan = true, OfferingStatus = OfferingStatus.Start, ExpirationDate = DateTime.UtcNow.AddYears(1), AllowedJuniorCount = juniors });
            ((MemoryCache)services.GetRequiredService<IMemoryCache>()).Compact(1.0);
            // Only the single plan is on sale, so it is the target of the change.
            SalesAppStandIn.Plans[single] = new SalesAppStandIn.Offering { Id = single, NameEn = "Plan " + single, OneTimeCost = 500000 };
            var subscriber = Seed(number, family);
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), PhoneNumber = number, FirstName = "Sara", LastName = "Ali", Email = $"plans-{Guid.NewGuid():N}@example.com" });
            var juniorClient = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), PhoneNumber = junior });
            // The junior's line starts active; its status decides whether the change is refused.
            var line = await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = juniorClient.Id, PhoneNumber = junior, SubscriberStatus = SubscriberStatus.Active });
            // A finished junior log ties the parent number to the junior's client and line.
            await services.GetJuniorBlueLogRepository().Add(new JuniorBlueLog { ParentMsisdn = number, JuniorClienId = juniorClient.Id, JuniorMsisdn = junior, Status = BlueFlowStatus.Finished });
            // A junior request still waiting for approval has no line and holds nothing back.
            await services.GetJuniorBlueLogRepository().Add(new JuniorBlueLog { ParentMsisdn = number, JuniorMsisdn = NewNumber(), Status = BlueFlowStatus.JuniorApprovalStatus });
            var offers = services.GetOfferService();
            var change = new ChangeOfferingRequest { PhoneNumber = number, NewOfferId = single };

            // A plan with no room for juniors is refused while the junior's line is active.
            var refused = await Assert.ThrowsAsync<KSAException>(() => offers.ChangePrimaryOffering(change, client.Id, ServiceLanguage.English, SessionTokenType.Android));
            Assert.Equal((KSAExceptionCode.Offer.IsNotEligible, family), (refused.Code, subscriber.PrimaryOfferingId));
            // Terminating the junior line is written back through the repository before retrying.
            line.SubscriberStatus = SubscriberStatus.Terminated;
            await services.GetClientMsisdnRepository().Update(line);
            // With no active junior line the same request now succeeds.
            Assert.False(string.IsNullOrEmpty(await offers.ChangePrimaryOffering(change, client.Id, ServiceLanguage.English, SessionTokenType.Android)));
            Assert.Equal(single, subscriber.PrimaryOfferingId);
        }

        // Commitments

        private static IFormFile Sheet(params string[][] rows)
        {
            // Builds an in-memory .xlsx upload: each inner array is one row, written to a sheet
            // named "Sheet1".
            var stream = new MemoryStream();
            using (var book = new XLWorkbook())
            {
                var sheet = book.AddWorksheet("Sheet1");
                // ClosedXML cells are 1-based, so row r and column c of the array land in cell (r
                // + 1, c + 1).
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        sheet.Cell(r + 1, c + 1).Value = rows[r][c];
                // Saving happens inside the using block, before the workbook is disposed.
                book.SaveAs(stream);
            }
            // Rewound so the service reads the file from its start.
            stream.Position = 0;
            // The FormFile spans the whole stream under the form field "file".
            return new FormFile(stream, 0, stream.Length, "file", "commitments.xlsx");
        }

        /// <summary>
        /// Checks commitments: one per plan and tier, updates, lookup by a line with a paid order,
        /// and delete.
        /// </summary>
        [Fact]
        public async Task CommitmentIsKeptPerPlanAndTierAndFoundForAPaidLine()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var service = services.GetCommitmentService();
            // The plan is added directly; the commitment read joins its English name and offering
            // id.
            var plan = await services.GetPrimaryPlanRepository().Add(new PrimaryPlan { OfferingId = NewNumber(), NameEN = "Smart", NameAR = "ذكي" });

            var created = await service.Create(new BaseCommitmentRequest { PlanId = plan.Id, NumberTier = NumberTiers.Free, NameEN = "12 months", NameAR = "12 شهر", CommitmentId = "C12", CommitmentPeriod = 12 });
            // The update changes the name, id, period and fees; the additional fees of 5 show up
            // in the line view.
            await service.Update(new BaseCommitmentRequest { Id = created.Commitment.Id, PlanId = plan.Id, NumberTier = NumberTiers.Free, NameEN = "24 months", NameAR = "24 شهر", CommitmentId = "C24", CommitmentPeriod = 24, AdditionalFees = 5 });
            var read = await service.Get(created.Commitment.Id);
            Assert.Equal(("C24", 24, "Smart", plan.OfferingId), (read.CommitmentId, read.CommitmentPeriod, read.PlanNameEN, read.PlanOfferingId));
            // Filtering by plan returns only the one commitment.
            Assert.Single((await service.GetAll(new CommitmentParameters { PlanId = plan.Id })).Items);

            // A line with no promissory note takes the free-tier commitment of the plan its paid order chose.
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), PhoneNumber = NewNumber() });
            string msisdn = NewNumber();
            // The paid order links the line to the plan; the free-tier commitment of that plan is
            // found through it.
            await services.GetOtoOrderRepository().Add(new OtoOrder { ClientId = client.Id, MSISDN = msisdn, SelectedPlanId = plan.Id, PaymentStatus = DeliveryPaymentStatus.Paid });
            // The Arabic request returns the Arabic name and the fees from the update.
            var view = await service.GetCommitmentByMsisdnAndClientId(msisdn, client.Id, ServiceLanguage.Arabic);
            Assert.Equal(("24 شهر", 5m), (view.Name, view.AdditionalFees));
            // A number with no order gives Order.OrderNotFound.
            Assert.Equal(KSAExceptionCode.Order.OrderNotFound, (await Assert.ThrowsAsync<KSAException>(() => service.GetCommitmentByMsisdnAndClientId(NewNumber(), client.Id, ServiceLanguage.Arabic))).Code);

            await service.Delete(created.Commitment.Id);
            // After delete the commitment reads as CommitmentNotFound.
            Assert.Equal(KSAExceptionCode.Commitment.CommitmentNotFound, (await Assert.ThrowsAsync<KSAException>(() => service.Get(created.Commitment.Id))).Code);
        }

        /// <summary>
        /// Checks that the spreadsheet import makes one commitment per tier for each plan, prices
        /// the given tiers from the number-category mappings, and fills missing tiers from the free
        /// row.
        /// </summary>
        [Fact]
        public async Task CommitmentImportPricesEachTierAndFillsTheMissingTiersFree()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var repository = services.GetCommitmentRepository();
            // The import only fills an empty table.
            foreach (var commitment in await repository.GetAll())
                await repository.Delete(commitment);
            // The Gold and Free mappings are added only if missing, so an existing Gold price may
            // differ from 300.
            if (await services.GetMappingRepository().GetActiveNumberCategory(NumberTiers.Gold) == null)
                await services.GetMappingRepository().Add(new NumberCategoryMapping { Category = NumberTiers.Gold, IsActive = true, Price = 300, DisplayNameEN = "Gold" });
            if (await services.GetMappingRepository().GetActiveNumberCategory(NumberTiers.Free) == null)
                await services.GetMappingRepository().Add(new NumberCategoryMapping { Category = NumberTiers.Free, IsActive = true, Price = 0, DisplayNameEN = "Free" });
            // The Gold price is read back instead of assumed, since the mapping may predate this
            // test.
            var gold = (await services.GetMappingRepository().GetActiveNumberCategory(NumberTiers.Gold)).Price;
            var plan = await services.GetPrimaryPlanRepository().Add(new PrimaryPlan { OfferingId = NewNumber(), NameEN = "Smart" });
            ((MemoryCache)services.GetRequiredService<IMemoryCache>()).Compact(1.0);

            // Columns are id, name, period, an empty column, a free flag and the offering; a row
            // for an unknown offering is included too.
            await services.GetCommitmentService().ImportFromExcel(Sheet(
                new[] { "Id", "Name", "Period", "", "Free", "", "Offering" },
                new[] { "F1", "Free number", "12", "", "1", "", plan.OfferingId },
                new[] { "G1", "Gold number", "24", "", "0", "", plan.OfferingId },
                new[] { "X1", "Gold number", "24", "", "0", "", "no-such-plan" }));

            var imported = (await repository.GetByPlan(plan.Id)).ToList();
            // Every tier except None is expected once for the plan.
            var tiers = Enum.GetValues<NumberTiers>().Where(t => t != NumberTiers.None).ToList();
            Assert.Equal(tiers.OrderBy(t => t), imported.Select(c => c.NumberTier).OrderBy(t => t));
            var goldRow = imported.Single(c => c.NumberTier == NumberTiers.Gold);
            // The Gold row keeps its id and period, is not free, and takes the Gold mapping's
            // price as fees.
            Assert.Equal(("G1", 24, gold, false), (goldRow.CommitmentId, goldRow.CommitmentPeriod, goldRow.AdditionalFees, goldRow.IsFree));
            // Platinum has no row in the sheet, so it is filled from the free row with fees of 0.
            var filled = imported.Single(c => c.NumberTier == NumberTiers.Platinum);
            Assert.Equal(("F1", 12, 0m, true), (filled.CommitmentId, filled.CommitmentPeriod, filled.AdditionalFees, filled.IsFree));
            // The table was emptied first, so a total equal to the tier count means the row for
            // the unknown offering added nothing.
            Assert.Equal(tiers.Count, (await repository.GetAll()).Count());
        }
    }
}
