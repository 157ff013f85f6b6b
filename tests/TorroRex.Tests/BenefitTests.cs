/*
 * Drives the benefit back end end to end against the shared BackEndFixture. Each test opens its
 * own DI scope, seeds the rows it needs under Unique names or random ids, calls services or
 * repositories, and checks the results through repository reads and the in-process push, mail and
 * BSS stores. Details, StoredImage and SeededClient build a valid benefit request, stored
 * attachment rows, and a client with a BSS line holding gigacoins. Where a test checks that a
 * rollback undoes writes, it drives the transaction by hand through TransactionSession. The
 * database lives on across tests in the collection, so assertions filter by seeded ids and names.
 */
using System;
using System.Collections.Generic;
using TorroRex.Entities.API.Models.ClientDeviceDetailsModels;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ClosedXML.Excel;
using FirebaseAdmin.Messaging;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.AttachmentModels;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.API.Models.BenefitModels.Mobile;
using TorroRex.Entities.API.Models.BenefitsSharing;
using TorroRex.Entities.API.Models.GamingModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Benefits;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Strategies.Email;
using TorroRex.StandIns;
using Xunit;
using Attachment = TorroRex.Entities.Database.Models.Attachment;

namespace TorroRex.Tests
{
    /// <summary>
    /// Joins the BackEnd collection, so the constructor receives the one fixture shared with the
    /// other classes in it.
    /// </summary>
    [Collection("BackEnd")]
    public class BenefitTests
    {
        private readonly BackEndFixture _fixture;

        public BenefitTests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Adds eight hex digits to the prefix, so Unique("Sport") gives something like
        /// Sport3f9a0c1b; later lookups go by name (as in the rollback check), so names must not
        /// match rows left by other tests in the same database.
        /// </summary>
        private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Builds a request that passes the common checks: both languages named, a start of now and
        /// an end a week later. quantity defaults to 5 and gameId to null; tests pass 0 or a game
        /// id to break the type rules, and add attachments themselves because none are set here.
        /// </summary>
        private static BenefitWithAttachmentsDetails Details(BenefitType type, int? quantity = 5, int? gameId = null)
        {
            return new BenefitWithAttachmentsDetails
            {
                Type = type,
                BenefitEN = new BenefitModel { Name = "Rally", Description = "Ride along", DescriptionTeaser = "Ride", Location = "Riyadh" },
                BenefitAR = new BenefitModel { Name = "رالي", Description = "رحلة", DescriptionTeaser = "رحلة", Location = "الرياض" },
                StartDate = DateTime.UtcNow,
                EndDate = DateTime.UtcNow.AddDays(7),
                AvailableQuantity = quantity,
                GameConfigurationId = gameId
            };
        }

        /// <summary>
        /// Stores a file row named by a fresh GUID in the given category, always in English; the
        /// returned entity carries the new Id that tests then wrap in AttachmentModel.
        /// </summary>
        private static async Task<Attachment> StoredImage(IServiceProvider services, AttachmentCategory category = AttachmentCategory.BenefitImage)
        {
            var guid = Guid.NewGuid();
            return await services.GetAttachmentRepository().Add(new Attachment(guid + ".png", guid, ".png", "http://127.0.0.1/" + guid + ".png", category, ServiceLanguage.English), 1);
        }

        /// <summary>
        /// The base overload always writes English, so a second write sets the requested language
        /// once the row exists.
        /// </summary>
        private static async Task<Attachment> StoredImage(IServiceProvider services, ServiceLanguage language, AttachmentCategory category = AttachmentCategory.BenefitImage)
        {
            var image = await StoredImage(services, category);
            image.FileLanguage = language;
            await services.GetAttachmentRepository().Update(image);
            return image;
        }

        /// <summary>
        /// Takes one benefit through its whole life: a rejected add, a successful add, an update,
        /// the mobile reads and the deletion.
        /// </summary>
        [Fact]
        public async Task BenefitIsAddedAndUpdatedInOneTransactionListedForMobileAndDeleted()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var benefits = services.GetRequiredService<IBenefitService>();
            var tags = services.GetTagRepository();
            // Two tags are seeded so the update can swap one for the other.
            var firstTag = await tags.Add(new Tag { NameEN = Unique("Sport"), NameAR = Unique("رياضة") });
            var secondTag = await tags.Add(new Tag { NameEN = Unique("Food"), NameAR = Unique("طعام") });
            var english = await StoredImage(services, ServiceLanguage.EN);
            var arabic = await StoredImage(services, ServiceLanguage.AR);
            // A home-page category image; below it becomes the English image's thumbnail, and it
            // later shows up as the offer's single teaser image.
            var teaser = await StoredImage(services, ServiceLanguage.EN, AttachmentCategory.Benefit_Attachment_HomePage);
            var details = Details(BenefitType.LIMITED, 3);
            details.BenefitEN.Name = Unique("Rally ");
            // The start lies an hour back and the status is Active, so the mobile listings read
            // below can include the benefit.
            details.StartDate = DateTime.UtcNow.AddHours(-1);
            details.Status = BenefitStatus.Active;
            details.IsFeatured = true;
            details.IsShownToGuests = true;
            details.Price = 10;
            details.BenefitTags = new[] { firstTag.Id };
            details.BenefitEN.Attachments = new List<AttachmentModel> { new AttachmentModel(english) { ThumbnailId = teaser.Id } };

            // The Arabic side has no image: the benefit row written first goes back with the transaction.
            await Assert.ThrowsAsync<KSAException>(() => benefits.Add(details, null, 1));
            // The unique English name is the only handle here, since the failed Add returned no
            // id.
            Assert.DoesNotContain((await services.GetBenefitRepository().GetAll()), b => b.NameEN == details.BenefitEN.Name);

            details.BenefitAR.Attachments = new List<AttachmentModel> { new AttachmentModel(arabic) };
            var added = await benefits.Add(details, null, 1);
            var id = added.Id.Value;
            // The thumbnail comes back as its own attachment, right after the image it belongs to.
            Assert.Equal(new[] { english.Id, teaser.Id }, added.BenefitEN.Attachments.Select(a => a.Id));
            Assert.Equal(arabic.Id, Assert.Single(added.BenefitAR.Attachments).Id);
            Assert.Equal(new[] { firstTag.Id }, added.BenefitTags);
            var codes = services.GetBenefitRedeemedRepository();
            // A LIMITED benefit with quantity 3 gets three codes, all in one status group.
            Assert.Equal(3, Assert.Single(await codes.GetCountsOfStatus(id)).Count);

            var newEnglish = await StoredImage(services, ServiceLanguage.EN);
            details.Id = id;
            details.AvailableQuantity = 5;
            details.BenefitTags = new[] { secondTag.Id };
            // OldId names the image this one replaces; the teaser is not listed but stays
            // attached, as the assertions below confirm.
            details.BenefitEN.Attachments = new List<AttachmentModel> { new AttachmentModel(newEnglish) { OldId = english.Id } };
            var updated = await benefits.Update(id, details, 1);
            // Both sides are sorted, so only membership is checked, not order.
            Assert.Equal(new[] { newEnglish.Id, teaser.Id }.OrderBy(i => i), updated.BenefitEN.Attachments.Select(a => a.Id).OrderBy(i => i));
            Assert.Null((await services.GetAttachmentRepository().Find(english.Id)).BenefitId);
            Assert.Equal(new[] { secondTag.Id }, updated.BenefitTags);
            // Raising the quantity from 3 to 5 brings the single group up to five codes.
            Assert.Equal(5, Assert.Single(await codes.GetCountsOfStatus(id)).Count);

            var offer = Assert.Single((await benefits.GetBenefitOffersMobile(new BenefitOfferParameters(), ServiceLanguage.EN, null)).Benefits, b => b.Id == id);
            Assert.Equal(details.BenefitEN.Name, offer.Name);
            Assert.Equal(new[] { secondTag.Id }, offer.Tags);
            Assert.Equal(teaser.Id, Assert.Single(offer.TeaserImages).Id);
            // This read is in Arabic, so the Arabic name must come back for the same id.
            Assert.Contains((await benefits.GetFeaturedBenefitsMobile(new BenefitOfferParameters(), ServiceLanguage.AR, 7201)).Benefits, b => b.Id == id && b.Name == details.BenefitAR.Name);
            Assert.Contains((await benefits.GetShopBenefits(new ShopBenefitParameters(), ServiceLanguage.EN, null)).Benefits, b => b.Id == id && b.Price == 10);
            var mobile = await benefits.GetMobileDetails(id, ServiceLanguage.EN, null);
            // Five codes remain, and the two images are the new English one and the teaser.
            Assert.Equal((5, 2), (mobile.QuantityRemaining, mobile.Images.Count()));

            // Delete only takes the benefit out of the active list; the row, its codes and its
            // tags are removed when DeleteBenefitsJob runs.
            await benefits.Delete(id);
            Assert.DoesNotContain((await benefits.GetAllActiveBenfits()).Items, b => b.Id == id);
            await benefits.DeleteBenefitsJob();
            Assert.Null(await services.GetBenefitRepository().Find(id));
            Assert.Empty(await codes.GetCountsOfStatus(id));
            Assert.Empty(await services.GetBenefitTagRepository().GetTagsViewByBenefit(id));
        }

        [Fact]
        public async Task BenefitWithARedeemAttachmentAndNoQrImageIsAddedAndRead()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var benefits = services.GetRequiredService<IBenefitService>();
            var english = await StoredImage(services, ServiceLanguage.EN);
            var redeem = await StoredImage(services, ServiceLanguage.EN, AttachmentCategory.Benefit_Attachment_Redeem);
            var details = Details(BenefitType.LIMITED, 1);
            details.BenefitEN.Attachments = new List<AttachmentModel> { new AttachmentModel(english), new AttachmentModel(redeem) };
            details.BenefitAR.Attachments = new List<AttachmentModel> { new AttachmentModel(await StoredImage(services, ServiceLanguage.AR)) };

            var added = await benefits.Add(details, null, 1);
            // A redeem-category attachment without a QR image gets no token, both in the result of
            // Add and when read back through GetDetails.
            Assert.Null(added.BenefitEN.Attachments.Single(a => a.Id == redeem.Id).RedeemTokenId);
            Assert.Null((await benefits.GetDetails(added.Id.Value)).BenefitEN.Attachments.Single(a => a.Id == redeem.Id).RedeemTokenId);
        }

        [Fact]
        public void EachBenefitTypeIsValidatedByItsStrategy()
        {
            using var scope = _fixture.Scope();
            // PickupStrategy maps in-app games to the explore validator, random participant to the
            // experience validator, and the three campaign types to the voucher validator.
            var pickup = scope.ServiceProvider.GetBenefitValidationStrategy();
            Assert.IsType<BenefitExploreValidationStrategy>(pickup.PickupStrategy(BenefitType.IN_APP_Games));
            Assert.IsType<BenefitExperienceValidationStrategy>(pickup.PickupStrategy(BenefitType.RANDOM_PARTICIPANT));
            foreach (var type in new[] { BenefitType.FIRST_PARTICIPANT, BenefitType.LIMITED, BenefitType.WIRELESS_RECHARGE })
            {
                Assert.IsType<BenefitVoucherValidationStrategy>(pickup.PickupStrategy(type));
            }

            // The same quantity of 5 goes in each time: the experience and explore rules return it
            // cleared to null, while the voucher rule keeps it.
            Assert.Null(pickup.PickupStrategy(BenefitType.RANDOM_PARTICIPANT).ValidateBenefit(Details(BenefitType.RANDOM_PARTICIPANT)).AvailableQuantity);
            Assert.Equal(5, pickup.PickupStrategy(BenefitType.LIMITED).ValidateBenefit(Details(BenefitType.LIMITED)).AvailableQuantity);
            Assert.Null(pickup.PickupStrategy(BenefitType.IN_APP_Games).ValidateBenefit(Details(BenefitType.IN_APP_Games, 5, 3)).AvailableQuantity);

            // For a voucher type, a quantity of 0 counts as missing.
            var noQuantity = Assert.Throws<KSAException>(() => pickup.PickupStrategy(BenefitType.FIRST_PARTICIPANT).ValidateBenefit(Details(BenefitType.FIRST_PARTICIPANT, 0)));
            Assert.Equal(KSAExceptionCode.Benefit.AvailableQuantityIsMissing, noQuantity.Code);
            // Details without a game id fail the explore rule.
            var noGame = Assert.Throws<KSAException>(() => pickup.PickupStrategy(BenefitType.IN_APP_Games).ValidateBenefit(Details(BenefitType.IN_APP_Games)));
            Assert.Equal(KSAExceptionCode.Benefit.GameConfigurationIsMissing, noGame.Code);
            // An undefined value such as 99 fails in PickupStrategy itself, before any validation
            // runs.
            Assert.Equal(KSAExceptionCode.Benefit.InvalidBenefitType, Assert.Throws<KSAException>(() => pickup.PickupStrategy((BenefitType)99)).Code);
        }

        [Fact]
        public void BenefitDetailsAreRejectedBeforeTheTypeRules()
        {
            using var scope = _fixture.Scope();
            var voucher = scope.ServiceProvider.GetBenefitValidationStrategy().PickupStrategy(BenefitType.LIMITED);

            // A game id on a campaign type is rejected, even though the rest of the request is
            // valid.
            var gameOnCampaign = Assert.Throws<KSAException>(() => voucher.ValidateBenefit(Details(BenefitType.LIMITED, 5, 3)));
            Assert.Equal(KSAExceptionCode.Benefit.BenefitCanNotHaveGameTypeWithCampaignBenefitType, gameOnCampaign.Code);

            var noArabicName = Details(BenefitType.LIMITED);
            // A name made only of whitespace counts as missing.
            noArabicName.BenefitAR.Name = " ";
            Assert.Equal(KSAExceptionCode.Benefit.NameIsMissing, Assert.Throws<KSAException>(() => voucher.ValidateBenefit(noArabicName)).Code);

            var endsBeforeStart = Details(BenefitType.LIMITED);
            endsBeforeStart.EndDate = endsBeforeStart.StartDate.AddDays(-1);
            // An end one day before the start is reported with the start-date code.
            Assert.Equal(KSAExceptionCode.Benefit.StartDateIsMissing, Assert.Throws<KSAException>(() => voucher.ValidateBenefit(endsBeforeStart)).Code);

            var openEnded = Details(BenefitType.LIMITED);
            openEnded.EndDate = null;
            // With no end date the request fails unless IsIndefinite is set; once it is set, the
            // very same instance comes back.
            Assert.Equal(KSAExceptionCode.Benefit.EndDateIsMissing, Assert.Throws<KSAException>(() => voucher.ValidateBenefit(openEnded)).Code);
            openEnded.IsIndefinite = true;
            Assert.Same(openEnded, voucher.ValidateBenefit(openEnded));
        }

        [Fact]
        public async Task BenefitImagesAreAttachedOnAddInTheTransactionAndSwappedOnUpdate()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var attachments = services.GetBenefitAttachmentService();
            var repository = services.GetAttachmentRepository();
            var benefit = await services.GetBenefitRepository().Add(new Benefit { Type = BenefitType.LIMITED, NameEN = Unique("Rally") });
            var first = await StoredImage(services);
            var second = await StoredImage(services);
            var thumbnail = await StoredImage(services, AttachmentCategory.Benefit_Attachment_HomePage);

            // The session's unit of work carries the transaction; passing it to
            // HandleAttachmentsOnAdd makes the links part of that transaction.
            using (var session = new TransactionSession(services))
            {
                session.UnitOfWork.Begin(IsolationLevel.Serializable);
                await attachments.HandleAttachmentsOnAdd(new[]
                {
                    new AttachmentModel(first) { ThumbnailId = thumbnail.Id },
                    new AttachmentModel(second)
                }, benefit.Id, ServiceLanguage.English, session.UnitOfWork);
                // Rolling back leaves the image unlinked, which shows the writes went through the
                // session's transaction.
                session.UnitOfWork.Rollback();
            }
            Assert.Null((await repository.Find(first.Id)).BenefitId);

            using (var session = new TransactionSession(services))
            {
                session.UnitOfWork.Begin(IsolationLevel.Serializable);
                await attachments.HandleAttachmentsOnAdd(new[]
                {
                    new AttachmentModel(first) { ThumbnailId = thumbnail.Id },
                    new AttachmentModel(second)
                }, benefit.Id, ServiceLanguage.English, session.UnitOfWork);
                session.UnitOfWork.Commit();
            }
            // Assert.All takes a synchronous check, hence .Result; the thumbnail is linked along
            // with both images.
            Assert.All(new[] { first.Id, second.Id, thumbnail.Id }, id => Assert.Equal(benefit.Id, repository.Find(id).Result.BenefitId));

            var third = await StoredImage(services);
            var newThumbnail = await StoredImage(services, AttachmentCategory.Benefit_Attachment_HomePage);
            // No unit of work is passed here. The list is the wanted final set: first is kept,
            // third joins, second is left out and so gets unlinked, and OldThumbnailId swaps the
            // old home-page image for the new one.
            await attachments.HandleAttachmentsOnUpdate(new[]
            {
                new AttachmentModel(first),
                new AttachmentModel(third) { ThumbnailId = newThumbnail.Id, OldThumbnailId = thumbnail.Id }
            }, benefit.Id, ServiceLanguage.English);

            var images = await repository.GetBenefitImages(benefit.Id, AttachmentCategory.BenefitImage, ServiceLanguage.English);
            Assert.Equal(new[] { first.Id, third.Id }, images.Select(i => i.Id).OrderBy(i => i));
            Assert.Null((await repository.Find(second.Id)).BenefitId);
            Assert.Null((await repository.Find(thumbnail.Id)).BenefitId);
            Assert.Equal(benefit.Id, (await repository.Find(newThumbnail.Id)).BenefitId);

            // An empty list fails with BenefitImagesRequired, even with no transaction passed.
            var none = await Assert.ThrowsAsync<KSAException>(() => attachments.HandleAttachmentsOnAdd(new AttachmentModel[0], benefit.Id, ServiceLanguage.Arabic));
            Assert.Equal(KSAExceptionCode.Benefit.BenefitImagesRequired, none.Code);
        }

        [Fact]
        public async Task NewBenefitIsPushedOnceToEachClientDeviceInItsLanguage()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var benefit = await services.GetBenefitRepository().Add(new Benefit { Type = BenefitType.LIMITED, NameEN = Unique("Rally "), NameAR = Unique("رالي ") });
            // The token gone is given to a client but is never registered with FirebaseMessaging,
            // so its client ends up with the Error status checked below.
            string english = Unique("en-"), englishSecond = Unique("en2-"), arabic = Unique("ar-"), gone = Unique("gone-");
            FirebaseMessaging.RegisterDevice(english);
            FirebaseMessaging.RegisterDevice(englishSecond);
            FirebaseMessaging.RegisterDevice(arabic);
            // Each client's devices, registered as the app does; the push speaks the client's language.
            var clients = new List<int>();
            // The clients are English, Arabic and English, in that order; clients[0] holds two
            // devices.
            foreach (var language in new[] { ServiceLanguage.English, ServiceLanguage.Arabic, ServiceLanguage.English })
                clients.Add((await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), Language = language })).Id);
            foreach (var (clientId, token) in new[] { (clients[0], english), (clients[0], englishSecond), (clients[1], arabic), (clients[2], gone) })
                await services.GetClientDeviceDetailsService().Create(new ClientDeviceDetailsRequest { ClientId = clientId, Token = token });

            await services.GetNotificationService().PushNewlyCreatedBenefitNotification(benefit.Id, 1);

            // The push reaches only the english device, while englishSecond gets nothing, so a
            // client with two devices is pushed once.
            var englishPush = Assert.Single(FirebaseMessaging.Received(english));
            Assert.Equal($"A new benefit {benefit.NameEN} has arrived.", englishPush.Notification.Title);
            Assert.Equal(("newBenefit", benefit.Id.ToString()), (englishPush.Data["type"], englishPush.Data["benefitId"]));
            Assert.Empty(FirebaseMessaging.Received(englishSecond));
            // The Arabic client's title uses NameAR.
            Assert.Equal($"وصلت ميزة جديدة {benefit.NameAR}.", Assert.Single(FirebaseMessaging.Received(arabic)).Notification.Title);

            // There is one stored notification per client, ordered by ClientId to line up with the
            // order in which the clients were created.
            var stored = (await services.GetNotificationRepository().GetAll()).Where(n => n.BenefitId == benefit.Id).OrderBy(n => n.ClientId).ToList();
            Assert.Equal(clients, stored.Select(n => n.ClientId));
            // The third client's only token was never registered, so its notification is stored as
            // Error.
            Assert.Equal(new[] { NotificationStatus.Sent, NotificationStatus.Sent, NotificationStatus.Error }, stored.Select(n => n.Status));
            Assert.DoesNotContain("projects/", stored[0].MessageId);
        }

        [Fact]
        public async Task RedeemEmailNamesTheCodeAndTheBenefitInTheReadersLanguage()
        {
            using var scope = _fixture.Scope();
            var strategy = scope.ServiceProvider.GetRedeemBenefitEmailStrategy();
            var code = Unique("CODE");
            var data = new RedeemBenefitEmailData
            {
                Client = new Client { Email = "winner@example.com" },
                Benefit = new Benefit { NameEN = "Desert Rally", NameAR = "رالي الصحراء", DescriptionEN = "Ride along", DescriptionAR = "رحلة" },
                RedeemedBenefit = new RedeemedBenefit { PromoCode = code }
            };

            // The English mail goes to the client and a second address; the test then finds it by
            // the code in its text.
            await strategy.Send(ServiceLanguage.English, data, new[] { data.Client.Email, "benefits@example.com" });

            // The marker joins the unique code with the message text, so only this test's mail
            // matches.
            var mail = BackEndFixture.ReceivedMail(code + " was redeemed successfully");
            Assert.NotNull(mail);
            Assert.Contains("Desert Rally", mail);
            // GetContent builds the Arabic body without sending it.
            var arabic = strategy.GetContent(ServiceLanguage.Arabic, data);
            Assert.Contains("رالي الصحراء", arabic);
            // A path with a leading slash replaces any path on the configured backend URL, keeping
            // only its scheme, host and port.
            Assert.Contains(new Uri(new Uri(_fixture.Configuration["General:BackendUrl"]), "/wwwroot/Images/discount.jpg").ToString(), arabic);
        }

        // A client on a BSS line of the offering, holding the given gigacoins.
        private static async Task<(int ClientId, HuaweiSubscriber Line)> SeededClient(IServiceProvider services, string offering, decimal gigacoins = 0)
        {
            // Puts the conversion factor setting in place at 10000 through the PlansTests helper
            // before any gigacoin price is charged.
            await PlansTests.EnsureSetting(services, SettingsType.Huawei_Sar_To_Huawei_Point_Conversion_Factor, "10000");
            // Gigacoins are a free unit the back office knows (read through the cached free-unit list).
            var units = services.GetRequiredService<IFreeUnitRepository>();
            if (!(await units.GetAll()).Any(u => u.TypeId == "C_60001"))
            {
                await units.Add(new FreeUnit { TypeId = "C_60001", TypeName = "Gigacoins", NameEN = "Gigacoins", NameAR = "جيجا كوينز", Division = 1 });
                // Without this removal, the cached free-unit list would miss the unit just added.
                services.GetRequiredService<IMemoryCache>().Remove("Account:account-free-unit-all");
            }
            // A nine-character number starting with 5, random so that lines from different tests
            // rarely clash.
            var number = "5" + Random.Shared.Next(10000000, 99999999);
            var customer = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = "Sara", LastName = "Ali", IdType = "1", IdNum = Guid.NewGuid().ToString("N") });
            var line = HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = number, CustId = customer.CustId, PrimaryOfferingId = offering });
            // The store is one static object shared by every test, so the line's offering list and
            // free-unit map are changed under a lock on it.
            lock (HuaweiStandIn.Store)
            {
                // The primary offering gets the store's next purchase sequence and matches
                // PrimaryOfferingId.
                line.Offerings.Add(new HuaweiOffering { OfferingId = offering, Primary = true, PurchaseSeq = HuaweiStandIn.Store.NextId() });
                line.FreeUnits["C_60001"] = gigacoins;
            }
            // The client and its active MSISDN row carry the same number as the BSS line.
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), PhoneNumber = number, Email = Unique("c") + "@example.com", Status = ClientStatus.ACTIVE });
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = number, SubscriberStatus = SubscriberStatus.Active });
            return (client.Id, line);
        }

        /// <summary>
        /// Imports two codes from a spreadsheet into a random-participant benefit priced at 2,
        /// redeems one for a seeded client, and follows the effects on mail, gigacoins and counts;
        /// it then runs a back-office draw.
        /// </summary>
        [Fact]
        public async Task ImportedCodeIsRedeemedPaidForAndMailedThenCounted()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var redeemed = services.GetRequiredService<IRedeemedBenefitService>();
            var (clientId, line) = await SeededClient(services, Unique("OFF"), 5);
            var benefit = await services.GetBenefitRepository().Add(new Benefit { Type = BenefitType.RANDOM_PARTICIPANT, Status = BenefitStatus.Active, NameEN = Unique("Desert Rally "), StartDate = DateTime.UtcNow.AddDays(-1), Price = 2 });
            string first = Unique("CODE"), second = Unique("CODE");
            // A one-column sheet: a header row, then the two codes in rows 2 and 3.
            using (var book = new XLWorkbook())
            {
                var sheet = book.AddWorksheet("Codes");
                sheet.Cell(1, 1).Value = "Code";
                sheet.Cell(2, 1).Value = first;
                sheet.Cell(3, 1).Value = second;
                var file = new MemoryStream();
                book.SaveAs(file);
                // SaveAs leaves the stream at its end; rewinding lets the import read from the
                // start.
                file.Position = 0;
                await redeemed.Add(benefit.Id, benefit.Type, file, null);
            }

            // Redeeming hands out one of the two imported codes.
            var view = await redeemed.Redeem(new RedeemBenefitAddMobile { BenefitId = benefit.Id }, clientId, ServiceLanguage.English);

            Assert.Contains(view.PromoCode, new[] { first, second });
            Assert.Contains(benefit.NameEN, BackEndFixture.ReceivedMail(view.PromoCode + " was redeemed successfully"));
            // The price came off the line's gigacoins; the main account is left alone.
            Assert.Equal((3m, 0m), (line.FreeUnits["C_60001"], line.Balance));
            // Only the redeemed code is counted; the second imported code stays free.
            Assert.Equal(1, await redeemed.GetRedeemedCount(benefit.Id));
            // A code is still free, so the type cannot change; a winner is already there to pick.
            Assert.Equal(KSAExceptionCode.Benefit.Benefit_UpdateTypeWithAvailableData, (await Assert.ThrowsAsync<KSAException>(() => redeemed.ValidateChangeOfBenefitType(benefit.Id))).Code);
            Assert.Equal(KSAExceptionCode.Benefit.Benefit_AlreadyWinnerPicked, (await Assert.ThrowsAsync<KSAException>(() => redeemed.PickWinners(benefit.Id, 1))).Code);

            // A draw made in the back office: the one client who took part is picked.
            var draw = Details(BenefitType.LIMITED, 3);
            (draw.Status, draw.StartDate, draw.Price, draw.IsRandomWinnerSelection, draw.IsLimitedToOneUser) = (BenefitStatus.Active, DateTime.UtcNow.AddHours(-1), 1, true, true);
            // Both languages need an image, or Add rejects the request, as the first test shows.
            draw.BenefitEN.Attachments = new List<AttachmentModel> { new AttachmentModel(await StoredImage(services, ServiceLanguage.EN)) };
            draw.BenefitAR.Attachments = new List<AttachmentModel> { new AttachmentModel(await StoredImage(services, ServiceLanguage.AR)) };
            var drawId = (await services.GetRequiredService<IBenefitService>().Add(draw, null, 1)).Id.Value;
            // Reads the stored row back to confirm Add kept both draw flags; IsLimitedToOneUser is
            // nullable, hence .Value.
            Assert.Equal((true, true), ((await services.GetBenefitRepository().Find(drawId)).IsRandomWinnerSelection, (await services.GetBenefitRepository().Find(drawId)).IsLimitedToOneUser.Value));
            // The seeded client enters the draw, then PickWinners draws one winner, after which
            // the draw's redeemed count is 1.
            await redeemed.Redeem(new RedeemBenefitAddMobile { BenefitId = drawId }, clientId, ServiceLanguage.English);
            await redeemed.PickWinners(drawId, 1);
            Assert.Equal(1, await redeemed.GetRedeemedCount(drawId));
        }

        [Fact]
        public async Task GameIsConfiguredPaidForThroughTheBssAndRemoved()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var games = services.GetRequiredService<IBenefitGameService>();
            // The client's line starts with 5 gigacoins.
            var (clientId, line) = await SeededClient(services, Unique("OFF"), 5);

            // The configuration JSON prices the payment label spin at 2; PayForGame looks up the
            // label given in the request.
            var game = await games.Add(new AddGameConfigurationModel { Name = Unique("Spin "), Configuration = "{\"paymentConfiguration\":{\"spin\":2}}" }, 1);
            await games.Update(new BenefitGameDetailsView { Id = game.Id, Name = game.Name + " wheel", Configuration = game.Configuration }, 1);
            Assert.Equal(game.Name + " wheel", (await games.GetDetails(game.Id)).Name);
            Assert.Contains((await games.GetGridView(new BenefitGameParameters())).Items, g => g.Id == game.Id);
            var benefit = await services.GetBenefitRepository().Add(new Benefit { Type = BenefitType.IN_APP_Games, Status = BenefitStatus.Active, GameConfigurationId = game.Id });
            Assert.Equal(game.Id, (await games.GetGameConfiguration(benefit.Id)).Id);

            // Paying for spin takes 2 of the 5 gigacoins, leaving 3, and the main balance stays at
            // 0.
            var paid = await games.PayForGame(new PlayGameRequest { PaymentLabel = "spin" }, game.Id, clientId);
            Assert.Equal((PaymentStatus.SUCCESS, 2m), (paid.Status, paid.Amount));
            Assert.Equal((3m, 0m), (line.FreeUnits["C_60001"], line.Balance));
            var player = await games.GetPlayerInformation(clientId);
            // The player view reports the remaining 3 gigacoins and one history entry, the payment
            // just made.
            Assert.Equal((3m, paid.PaymentId), (player.TotalGigacoinsAmount, Assert.Single(player.GameHistory).Id));
            // A label that is not in paymentConfiguration is refused.
            Assert.Equal(KSAExceptionCode.WORBGames.InvalidPaymentConfiguration, (await Assert.ThrowsAsync<KSAException>(() => games.PayForGame(new PlayGameRequest { PaymentLabel = "jackpot" }, game.Id, clientId))).Code);

            await games.Delete(game.Id);
            // After Delete, the configuration can no longer be read.
            Assert.Equal(KSAExceptionCode.WORBGames.GameIsNotFound, (await Assert.ThrowsAsync<KSAException>(() => games.GetDetails(game.Id))).Code);
        }

        [Fact]
        public async Task BenefitsOfAnOfferingAreSharedOnceWithALineAndKeptInTheHistory()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var sharing = services.GetRequiredService<ISharedBenefitsService>();
            var offering = Unique("OFF");
            // A primary plan for the offering that both seeded lines use.
            await services.GetPrimaryPlanRepository().Add(new PrimaryPlan { OfferingId = offering, SecondaryPlanOfferingId = offering, Price = 100 });
            var (clientId, line) = await SeededClient(services, offering);
            var (_, friend) = await SeededClient(services, offering);
            lock (HuaweiStandIn.Store)
            {
                // Only the sharing line gets 10 data units; the friend's line has no data entry
                // yet.
                line.FreeUnits["C_DATA"] = 10;
            }
            // The sharing configuration for the offering names the data free-unit type.
            await services.GetSharedBenefitsConfigurationRepository().Add(new SharedBenefitsConfiguration { OfferingId = offering, Data = "C_DATA" });

            // Before Create there is no sharing entry for the offering, so validation fails.
            Assert.Equal(KSAExceptionCode.SharedBenefit_NotfoundForOffering, (await Assert.ThrowsAsync<KSAException>(() => sharing.ValidateSharing(friend.ServiceNumber, clientId))).Code);
            var created = await sharing.Create(new SharedBenefitRequest { OfferingId = offering, PlanName = "Plan", Data = 1 }, 1);
            await sharing.Update(new UpdateSharedBenefitRequest { Id = created.Id, OfferingId = offering, PlanName = "Plan", Data = 5 }, 1);
            // Update replaced Data 1 with 5.
            Assert.Equal(5, (await sharing.GetById(created.Id)).Data);
            Assert.Equal(ActionStatus.Share, (await sharing.ValidateSharing(friend.ServiceNumber, clientId)).Status);

            await sharing.ShareBenefits(new ShareRequest { TransfereeMsisdn = friend.ServiceNumber, TransfereeNickName = "Sami", Benefits = new List<BenefitDto> { new BenefitDto { BenefitType = (int)SharedBenefitsType.Data, SharedCount = 3 } } }, clientId, ServiceLanguage.English);

            Assert.Equal((7, 3), (line.FreeUnits["C_DATA"], friend.FreeUnits["C_DATA"]));
            // A second share to the same number is refused.
            Assert.Equal(KSAExceptionCode.SharedBenefit_AlreadyShared, (await Assert.ThrowsAsync<KSAException>(() => sharing.ValidateSharing(friend.ServiceNumber, clientId))).Code);
            var current = Assert.Single(await sharing.GetCurrentShare(clientId));
            // After a share, the current share lists the friend's number and nickname and can no
            // longer be edited.
            Assert.Equal((friend.ServiceNumber, "Sami", false), (current.PhoneNumber, current.NickName, current.CanEdit));
            Assert.Equal(1, (await sharing.GetSharedBenefitsHistory(new SharedBenefitsHistoryParameters(), clientId, ServiceLanguage.English)).Count);

            // Delete removes the sharing entry from the back-office list.
            await sharing.Delete(created.Id);
            Assert.DoesNotContain((await sharing.GetAll(new SharedBenefitsParameters())).Items, b => b.Id == created.Id);
        }

        [Fact]
        public async Task RedeemCodesAreCountedTrimmedAndHandedOutOncePerClient()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var codes = services.GetBenefitRedeemedRepository();
            var benefit = await services.GetBenefitRepository().Add(new Benefit { Type = BenefitType.LIMITED, NameEN = Unique("Rally") });
            // Four free codes, C1 to C4.
            await codes.BulkAdd(Enumerable.Range(1, 4).Select(i => new RedeemedBenefit(benefit.Id, "C" + i)));

            var first = await codes.GetSingleAvailableReedemedBenefit(benefit.Id);
            // ToWinner assigns the code to client 7101 in memory; the session then writes it and
            // its delivery state in one committed transaction.
            first.ToWinner(7101, "Riyadh");
            using (var session = new TransactionSession(services))
            {
                session.UnitOfWork.Begin(IsolationLevel.Serializable);
                await session.UnitOfWork.RedeemedBenefitRepository.Update(first);
                await session.UnitOfWork.RedeemedBenefitRepository.UpdateDeliveryState(first.Id, RedeemedBenefitDeliveryState.STARTED);
                session.UnitOfWork.Commit();
            }
            // The won code is no longer handed out as available.
            Assert.NotEqual(first.Id, (await codes.GetSingleAvailableReedemedBenefit(benefit.Id)).Id);
            Assert.Equal(first.Id, (await codes.GetUserRedeemedBenefit(7101, benefit.Id)).Id);
            // GetFirstAlreadyDelivered finds the code once its delivery has started.
            Assert.Equal(first.Id, (await codes.GetFirstAlreadyDelivered(benefit.Id, 7101)).Id);
            // A different client has no code.
            Assert.Null(await codes.GetUserRedeemedBenefit(7102, benefit.Id));

            // Asking to delete 5 while only 3 free codes remain removes those 3 and leaves the won
            // code.
            await codes.DeleteNumberOfRedeemedBenefit(5, benefit.Id);
            var counts = (await codes.GetCountsOfStatus(benefit.Id)).ToDictionary(c => c.Status, c => c.Count);
            // Only the WON group, with its one code, remains.
            Assert.Equal(new Dictionary<RedeemedBenefitType, int> { [RedeemedBenefitType.WON] = 1 }, counts);
            var winner = Assert.Single(await codes.GetEmailView(benefit.Id));
            // The winner is C1, so the first available code handed out was C1.
            Assert.Equal(("C1", BenefitType.LIMITED), (winner.PromoCode, winner.Type));
        }

        [Fact]
        public async Task SharedBenefitsHistoryIsReadWithinThePlanPeriodAndPaged()
        {
            using var scope = _fixture.Scope();
            var history = scope.ServiceProvider.GetSharedBenefitsHistoryRepository();
            // A random client id keeps these rows apart from other tests' history.
            var clientId = Random.Shared.Next(100000, 999999);
            var offering = Unique("OFF");
            foreach (var (nickName, msisdn, count) in new[] { ("Sara", "501111111", 5), ("Sami", "502222222", 2), ("Sara", "501111111", 1) })
            {
                await history.Add(new SharedBenefitsHistory(clientId, SharedBenefitsType.Data, count, nickName, msisdn, offering));
            }
            // This row is two months old, outside the one-day window read below.
            await history.Add(new SharedBenefitsHistory(clientId, SharedBenefitsType.SMS, 9, "Old", "503333333", offering) { AddedDate = DateTime.Now.AddMonths(-2) });

            var period = await history.GetBenefitHistory(offering, clientId, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1));
            // The window around now returns the three recent Data rows in the order they were
            // added; the old SMS row is left out.
            Assert.Equal(new[] { 5, 2, 1 }, period.Select(h => h.SharedCount));
            // Filtering by the first number keeps its two rows, with counts 5 and 1.
            Assert.Equal(new[] { 5, 1 }, (await history.GetHistoryDetails(clientId, "501111111", DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1))).Select(h => h.SharedCount));

            // The nickname filter matches the three recent rows but not the old one.
            var parameters = new SharedBenefitsHistoryParameters { ClientId = clientId, NickName = "Sa", Page = 2, PerPage = 2 };
            // With two per page, page 2 holds only the third matching row, whose count is 5.
            Assert.Equal(new[] { 5 }, (await history.GetsharedBenefitsview(parameters)).Select(h => h.SharedCount));
            var totals = await history.GetBenefitsHistoryTotals(parameters);
            // Three matching rows at two per page make two pages.
            Assert.Equal((3, 2), (totals.Count, totals.PageCount));
        }
    }
}
