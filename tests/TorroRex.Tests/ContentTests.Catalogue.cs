/*
 * Integration tests for the catalogue features: tags, number-tier mappings and the vanity pop-up,
 * nationalities, career vacancies and their mail, the unblock mail, entertainments, videos,
 * attachments, deep links and products. Each test opens its own scope from the shared _fixture and
 * resolves real services and repositories from it. Data goes through those services into
 * repositories, local and remote attachment folders, and a mailbox that
 * BackEndFixture.ReceivedMail reads back. Names pass through Unique, plan ids and barcodes are
 * random, and searches filter on those values. Several tests delete what they created at the end,
 * and the one test that changes upload settings restores them in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Configuration;
using TorroRex.Common.Enums;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.AttachmentModels;
using TorroRex.Entities.API.Models.CareerVacancyModels.Requests;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.MappingModels;
using TorroRex.Entities.API.Models.TagModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Mobile;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Services.Strategies.Email;
using Xunit;

namespace TorroRex.Tests
{
    public partial class ContentTests
    {
        /// <summary>
        /// Stores an attachment row with no file on disk behind it. A fresh guid gives the file
        /// name, the guid and the URL, and the extension is always .png. The test picks the
        /// category and language, and the repository's Add returns the stored row with its Id.
        /// </summary>
        private static async Task<Attachment> StoredAttachment(IServiceProvider services, AttachmentCategory category, ServiceLanguage language)
        {
            var guid = Guid.NewGuid();
            return await services.GetAttachmentRepository().Add(new Attachment(guid + ".png", guid, ".png", "http://127.0.0.1/" + guid + ".png", category, language), 1);
        }

        /// <summary>
        /// Walks one tag through its life: adding it, renaming it, moving it, searching for it,
        /// deleting it, and then deleting it a second time.
        /// </summary>
        [Fact]
        public async Task TagsAreAddedAtTheEndRenamedReorderedAndDeleted()
        {
            using var scope = _fixture.Scope();
            var tags = scope.ServiceProvider.GetTagService();
            var first = await tags.AddTag(new TagDTO { Name = new TagNameDTO { English = Unique("Sport"), Arabic = Unique("رياضة") } }, 1);
            var second = await tags.AddTag(new TagDTO { Name = new TagNameDTO { English = Unique("Music"), Arabic = Unique("موسيقى") } }, 1);
            // A new tag takes the position right after the previous one. If the first lands at 7,
            // the second must land at 8.
            Assert.Equal(first.OrderPosition + 1, second.OrderPosition);

            // The English name is changed to a different unique value, so the rename cannot
            // collide with the name the tag already holds.
            var renamed = await tags.EditDetails(first.Id, new TagDTO { Name = new TagNameDTO { English = Unique("Sports"), Arabic = "رياضات" } }, 2);
            Assert.Equal("رياضات", (await tags.Get(first.Id)).NameAR);

            // Only the second tag is sent. The returned list must contain it at position 0, and a
            // fresh Get must agree, so the new order is actually stored.
            var reordered = await tags.UpdateOrder(new[] { new TagOrderDTO { Id = second.Id, OrderPosition = 0 } }, 2);
            Assert.Equal(0, reordered.Single(t => t.Id == second.Id).OrderPosition);
            Assert.Equal(0, (await tags.Get(second.Id)).OrderPosition);

            // Searches by the renamed English name. Exactly one row must come back, and it must be
            // the first tag, so the search matches the new name and not the old one.
            var grid = await tags.GetGridView(new TagParameters { Search = renamed.Name.English });
            Assert.Equal(first.Id, Assert.Single(grid).Id);
            Assert.Equal(1, (await tags.GetTagTotals(new TagParameters { Search = renamed.Name.English })).Count);

            await tags.Delete(first.Id);
            Assert.Null(await tags.Get(first.Id));
            // A second delete of the same id does not pass silently. It throws TagIsNotFound,
            // while Get on that id simply returns null.
            Assert.Equal(KSAExceptionCode.Tag.TagIsNotFound, (await Assert.ThrowsAsync<KSAException>(() => tags.Delete(first.Id))).Code);
        }

        /// <summary>
        /// Adding a tag needs a non-blank name in both languages, and the English name must not
        /// already be used by another tag.
        /// </summary>
        [Fact]
        public async Task TagsNeedBothNamesAndNamesOfTheirOwn()
        {
            using var scope = _fixture.Scope();
            var tags = scope.ServiceProvider.GetTagService();
            var english = Unique("News");
            await tags.AddTag(new TagDTO { Name = new TagNameDTO { English = english, Arabic = Unique("أخبار") } }, 1);
            // An Arabic name of a single space counts as empty, so blank-only names are refused
            // with EmptyValue.
            var empty = await Assert.ThrowsAsync<KSAException>(() => tags.AddTag(new TagDTO { Name = new TagNameDTO { English = "News", Arabic = " " } }, 1));
            Assert.Equal(KSAExceptionCode.Tag.EmptyValue, empty.Code);
            var taken = await Assert.ThrowsAsync<KSAException>(() => tags.AddTag(new TagDTO { Name = new TagNameDTO { English = english, Arabic = Unique("آخر") } }, 1));
            Assert.Equal(KSAExceptionCode.Tag.TagNameAlreadyExist, taken.Code);
        }

        /// <summary>
        /// The vanity pop-up's displayed status follows the discounts on the number-category
        /// mappings, not only its own IsActive flag.
        /// </summary>
        [Fact]
        public async Task NumberCategoryMappingsAreManagedAndTheVanityPopUpFollowsDiscounts()
        {
            using var scope = _fixture.Scope();
            var mappings = scope.ServiceProvider.GetMappingService();
            var popUps = scope.ServiceProvider.GetPopUpService();
            await scope.ServiceProvider.GetPopUpRepository().Add(new PopUp { Key = "vanityNumbers", TitleEN = "Vanity numbers", TitleAR = "أرقام مميزة", IsActive = true });
            // The pop-up is stored with IsActive true, yet it reads as InActive here, before any
            // discounted mapping has been added.
            Assert.Equal(PopUpStatus.InActive.GetDescription(), (await popUps.GetByKey("vanityNumbers")).DisplayStatus);

            var name = Unique("Gold ");
            await mappings.AddNumberCategoryMapping(new NumberCategoryMappingRequest
            {
                Mappings = new List<NumberCategoryMappingDto>
                {
                    new NumberCategoryMappingDto { Tier = NumberTiers.Gold, DisplayNameEN = name, DisplayNameAR = "ذهبي", Price = 80, AmountBeforeDiscount = 100, IsActive = true },
                    new NumberCategoryMappingDto { Tier = NumberTiers.Silver, DisplayNameEN = name + " silver", DisplayNameAR = "فضي", Price = 50, IsActive = true }
                }
            });
            // The search on the unique name finds both rows from the single request. Gold's
            // display name is the prefix of Silver's, so the one search matches both.
            var added = (await mappings.GetNumberCategories(new NumberCategoryMappingParameters { Search = name })).Items.ToList();
            Assert.Equal(2, added.Count);
            var gold = added.Single(m => m.Tier == NumberTiers.Gold);
            // HasDiscount is never sent in the request. Gold gets it from Price 80 against
            // AmountBeforeDiscount 100. Silver has no amount before discount and gets none.
            Assert.True(gold.HasDiscount);
            Assert.False(added.Single(m => m.Tier == NumberTiers.Silver).HasDiscount);
            Assert.Equal(2, (await mappings.GetTotals(new NumberCategoryMappingParameters { Search = name })).Count);
            var popUp = await popUps.GetByKey("vanityNumbers");
            // Once a discounted mapping exists, the same pop-up reads as Active. Its stored title
            // comes back unchanged.
            Assert.Equal(("Vanity numbers", PopUpStatus.Active.GetDescription()), (popUp.TitleEN, popUp.DisplayStatus));

            // Setting the amount before discount to 0 and saving removes Gold's discount. The
            // pop-up then falls back to InActive.
            gold.AmountBeforeDiscount = 0;
            await mappings.UpdateNumberCategoryMapping(new NumberCategoryMappingRequest { Mappings = new List<NumberCategoryMappingDto> { gold } });
            Assert.False((await mappings.GetNumberCategoryMapping(gold.Id)).HasDiscount);
            Assert.Equal(PopUpStatus.InActive.GetDescription(), (await popUps.GetByKey("vanityNumbers")).DisplayStatus);

            foreach (var mapping in added)
            {
                await mappings.DeleteNumberCategoryMapping(mapping.Id);
            }
            // Once deleted, a mapping is not returned as null: looking it up throws
            // NoMappingFound.
            Assert.Equal(KSAExceptionCode.Mapping.NoMappingFound, (await Assert.ThrowsAsync<KSAException>(() => mappings.GetNumberCategoryMapping(gold.Id))).Code);
        }

        [Fact]
        public async Task NumberCategoryMappingsRefuseRepeatedTiersAndDiscountsThatRaiseThePrice()
        {
            using var scope = _fixture.Scope();
            var mappings = scope.ServiceProvider.GetMappingService();
            // Both entries in one request use the Gold tier, so the whole add is refused as
            // DuplicateMappingCategories.
            var twice = new NumberCategoryMappingRequest { Mappings = new List<NumberCategoryMappingDto> { new NumberCategoryMappingDto { Tier = NumberTiers.Gold }, new NumberCategoryMappingDto { Tier = NumberTiers.Gold } } };
            Assert.Equal(KSAExceptionCode.Mapping.DuplicateMappingCategories, (await Assert.ThrowsAsync<KSAException>(() => mappings.AddNumberCategoryMapping(twice))).Code);
            // A "discount" that raises the price is refused. Here 120 after discount is greater
            // than 100 before it, so the result is InvalidDiscount.
            var dearer = new NumberCategoryMappingRequest { Mappings = new List<NumberCategoryMappingDto> { new NumberCategoryMappingDto { Tier = NumberTiers.Gold, Price = 120, AmountBeforeDiscount = 100, HasDiscount = true } } };
            Assert.Equal(KSAExceptionCode.General.InvalidDiscount, (await Assert.ThrowsAsync<KSAException>(() => mappings.AddNumberCategoryMapping(dearer))).Code);
            // An update request with no Mappings list is refused as InvalidRequest before any row
            // is touched.
            Assert.Equal(KSAExceptionCode.General.InvalidRequest, (await Assert.ThrowsAsync<KSAException>(() => mappings.UpdateNumberCategoryMapping(new NumberCategoryMappingRequest()))).Code);
        }

        /// <summary>
        /// Guests are limited to the Standard tier, while a subscriber sees the plan's default tier
        /// together with the commitment stored for that plan and tier.
        /// </summary>
        [Fact]
        public async Task GuestsSeeOnlyStandardNumbersWithTheirCommitments()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var name = Unique("Tier ");
            await services.GetMappingService().AddNumberCategoryMapping(new NumberCategoryMappingRequest
            {
                Mappings = new List<NumberCategoryMappingDto>
                {
                    new NumberCategoryMappingDto { Tier = NumberTiers.Standard, DisplayNameEN = name + "standard", DisplayNameAR = "عادي", Price = 0, IsActive = true },
                    new NumberCategoryMappingDto { Tier = NumberTiers.Platinum, DisplayNameEN = name + "platinum", DisplayNameAR = "بلاتيني", Price = 500, IsActive = true }
                }
            });
            // The random plan id keeps this commitment from matching commitments added by other
            // runs.
            var planId = Random.Shared.Next(100000, 999999);
            await services.GetCommitmentRepository().Add(new Commitment { PlanId = planId, NumberTier = NumberTiers.Platinum, NameEN = "12 months", NameAR = "١٢ شهر" });
            // The guest has only an email. The subscriber has a customer id and no email, and that
            // difference decides which tiers each one sees.
            var guest = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), Email = Unique("guest") + "@example.com" });
            var subscriber = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), HuaweiCustomerId = Unique("C") });

            // The plan names Platinum as its default, but the guest still gets only Standard rows.
            // For the guest, the Standard mapping is marked as the default tier.
            var forGuest = await services.GetMappingService().GetNumberCategories(new PrimaryPlan { Id = planId, DefaultVanityLevel = NumberTiers.Platinum }, ServiceLanguage.English, guest.Id);
            Assert.All(forGuest, c => Assert.Equal(NumberTiers.Standard, c.Category));
            Assert.True(forGuest.Single(c => c.DisplayName == name + "standard").IsDefaultTier);

            // With Arabic as the language, display names and the commitment name come back in
            // Arabic. The Platinum row is found by its Arabic name.
            var forSubscriber = await services.GetMappingService().GetNumberCategories(new PrimaryPlan { Id = planId, DefaultVanityLevel = NumberTiers.Platinum }, ServiceLanguage.Arabic, subscriber.Id);
            var platinum = forSubscriber.Single(c => c.DisplayName == "بلاتيني");
            Assert.True(platinum.IsDefaultTier);
            Assert.Equal("١٢ شهر", platinum.Commitment.Name);

            // Removes both mappings this test added, so later searches and pop-up checks do not
            // see them.
            foreach (var mapping in (await services.GetMappingService().GetNumberCategories(new NumberCategoryMappingParameters { Search = name })).Items)
            {
                await services.GetMappingService().DeleteNumberCategoryMapping(mapping.Id);
            }
        }

        /// <summary>
        /// Checks that nationalities list the default first and that a client's nationality can be
        /// read and changed by email.
        /// </summary>
        [Fact]
        public async Task NationalitiesPutTheDefaultFirstAndFollowTheClient()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var repository = services.GetNationalityRepository();
            // The three SematiNationalityId values used here, 118, 113 and 101, are the keys the
            // service methods below look up.
            var egypt = await repository.Add(new Nationality { NameEN = "Egyptian", NameAR = "مصري", SematiNationalityId = 118 });
            // The default ships with the database.
            var saudi = (await repository.GetAll()).First(n => n.SematiNationalityId == 113);
            await repository.Add(new Nationality { NameEN = "Bahraini", NameAR = "بحريني", SematiNationalityId = 101 });
            // Removes the cached entry under this key before listing, so the list below reflects
            // the rows just added.
            services.GetRequiredService<IMemoryCache>().Remove("Nationality:get-all#");
            var nationalities = services.GetNationalityService();

            var all = (await nationalities.GetAll(new MobileNationalityParameters(), ServiceLanguage.English)).Items.Select(n => n.Name).ToList();
            Assert.StartsWith("Saudi", all[0]);
            // The rest of the list is not in insertion order: Bahraini, added after Egyptian, must
            // come before it.
            Assert.True(all.IndexOf("Bahraini") < all.IndexOf("Egyptian"));
            // Filtering by an Arabic name in an Arabic listing returns exactly one match, named in
            // Arabic.
            Assert.Equal("مصري", Assert.Single((await nationalities.GetAll(new MobileNationalityParameters { Name = "مصري" }, ServiceLanguage.Arabic)).Items).Name);
            Assert.Equal(saudi.Id, (await nationalities.GetDefaultNationality()).Id);
            Assert.Equal(egypt.Id, (await nationalities.GetBySematiNationalityId(118)).Id);
            Assert.Equal("Egyptian", (await nationalities.Get(egypt.Id)).NameEN);

            var email = Unique("national") + "@example.com";
            var client = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), Email = email, Nationality = saudi.Id });
            // The client stores the nationality row's Id, yet the result's Id is 113, which is
            // that row's SematiNationalityId and not its row Id.
            Assert.Equal(113, (await nationalities.GetClientCurrentNationality(email)).Id);
            // Takes a SematiNationalityId, 118, and an id number. The client ends up with the
            // matching row's Id and the number exactly as given.
            await nationalities.UpdateNationality(email, 118, "2123456789");
            var updated = await services.GetClientRepository().Find(client.Id);
            Assert.Equal((egypt.Id, "2123456789"), (updated.Nationality, updated.NationalityId));

            // A SematiNationalityId that has no row, here 999, is refused with
            // NotValidNationalityId.
            Assert.Equal(KSAExceptionCode.Client.NotValidNationalityId, (await Assert.ThrowsAsync<KSAException>(() => nationalities.UpdateNationality(email, 999, null))).Code);
            Assert.Equal(KSAExceptionCode.Client.ClientNotFound, (await Assert.ThrowsAsync<KSAException>(() => nationalities.GetClientCurrentNationality("nobody@example.com"))).Code);
        }

        /// <summary>
        /// Covers the full vacancy lifecycle, and checks that each application reaches the careers
        /// mailbox with the CV file name in it.
        /// </summary>
        [Fact]
        public async Task CareerVacanciesAreManagedAndApplicationsReachTheCareersMailbox()
        {
            using var scope = _fixture.Scope();
            var vacancies = scope.ServiceProvider.GetCareerVacancyService();
            var title = Unique("Engineer ");
            var vacancy = await vacancies.Create(new CreateCareerVacancyRequest { TitleEN = title, TitleAR = "مهندس", SubtitleEN = "Network" }, 1);
            await vacancies.Update(new UpdateCareerVacancyRequest { Id = vacancy.Id, TitleEN = title, TitleAR = "مهندسة", SubtitleEN = "Core network" }, 2);
            // Both fields come from Get after Update, so the edits by user 2 have been stored, not
            // just returned.
            Assert.Equal(("مهندسة", "Core network"), ((await vacancies.Get(vacancy.Id)).TitleAR, (await vacancies.Get(vacancy.Id)).SubtitleEN));
            Assert.Equal(vacancy.Id, Assert.Single((await vacancies.GetAll(new CareerVacancyParameters { Search = title })).Items).Id);
            Assert.Equal(1, (await vacancies.GetCareerVacancyTotals(new CareerVacancyParameters { Search = title })).Count);

            var marker = Unique("applicant");
            // The CV is four bytes in memory. The FormFile gives it the file name that the mail is
            // expected to carry.
            var cv = new MemoryStream(new byte[] { 37, 80, 68, 70 });
            await vacancies.SubmitApplication(new SubmitApplicationRequest
            {
                CareerVacancyId = vacancy.Id, FirstName = marker, LastName = "Saleh", EmailAddress = "applicant@example.com", PhoneNumber = "512345678", Comments = "Ready",
                CvFile = new FormFile(cv, 0, cv.Length, "cv", "cv.pdf")
            });
            // The first name is a unique marker, so ReceivedMail picks out this application's
            // message even when other tests send mail.
            var mail = BackEndFixture.ReceivedMail(marker);
            Assert.NotNull(mail);
            Assert.Contains("careers@torrorex.local", mail);
            Assert.Contains("cv.pdf", mail);
            var marker2 = Unique("applicant");
            var cv2 = new MemoryStream(new byte[] { 37, 80, 68, 70 });
            // This second application has no last name and no comments, and its file extension is
            // upper case. It is still sent, which shows the CV kind check ignores case.
            await vacancies.SubmitApplication(new SubmitApplicationRequest { CareerVacancyId = vacancy.Id, FirstName = marker2, EmailAddress = "applicant@example.com", PhoneNumber = "512345678", CvFile = new FormFile(cv2, 0, cv2.Length, "cv", "CV.PDF") });
            Assert.Contains("CV.PDF", BackEndFixture.ReceivedMail(marker2));

            await vacancies.Delete(vacancy.Id);
            // After Delete, Get throws CareerVacancyNoFound rather than returning null.
            Assert.Equal(KSAExceptionCode.CareerVacancy.CareerVacancyNoFound, (await Assert.ThrowsAsync<KSAException>(() => vacancies.Get(vacancy.Id))).Code);
        }

        /// <summary>
        /// Each invalid application below fails with its own code before any mail is sent.
        /// </summary>
        [Fact]
        public async Task ApplicationsNeedAnAddressAVacancyAndASmallCvOfAnAllowedKind()
        {
            using var scope = _fixture.Scope();
            var vacancies = scope.ServiceProvider.GetCareerVacancyService();
            Assert.Equal(KSAExceptionCode.General.CareerVacanyNullParam, (await Assert.ThrowsAsync<KSAException>(() => vacancies.SubmitApplication(null))).Code);
            // An application with only an email, and no vacancy id and no CV, fails as
            // CareerVacanyInvalidParam.
            Assert.Equal(KSAExceptionCode.General.CareerVacanyInvalidParam, (await Assert.ThrowsAsync<KSAException>(() => vacancies.SubmitApplication(new SubmitApplicationRequest { EmailAddress = "a@example.com" }))).Code);
            var exe = new MemoryStream(new byte[10]);
            var wrongKind = new SubmitApplicationRequest { CareerVacancyId = 1, EmailAddress = "a@example.com", CvFile = new FormFile(exe, 0, exe.Length, "cv", "cv.exe") };
            Assert.Equal(KSAExceptionCode.General.CareerVacanyInvalidCvFile, (await Assert.ThrowsAsync<KSAException>(() => vacancies.SubmitApplication(wrongKind))).Code);
            // 5 * 1024 * 1024 + 1 is 5,242,881 bytes, one byte over 5 MiB. It fails with
            // MaximumFileSize even though the pdf extension is allowed.
            var big = new MemoryStream(new byte[5 * 1024 * 1024 + 1]);
            var tooBig = new SubmitApplicationRequest { CareerVacancyId = 1, EmailAddress = "a@example.com", CvFile = new FormFile(big, 0, big.Length, "cv", "cv.pdf") };
            Assert.Equal(KSAExceptionCode.General.MaximumFileSize, (await Assert.ThrowsAsync<KSAException>(() => vacancies.SubmitApplication(tooBig))).Code);
        }

        /// <summary>
        /// Checks that the unblock mail goes to the configured support address with a copy to a
        /// second address, and carries the national id.
        /// </summary>
        [Fact]
        public async Task TheUnblockMailGoesToBssSupportOnlyWithANationalId()
        {
            using var scope = _fixture.Scope();
            var strategy = scope.ServiceProvider.GetRequiredService<IEmailSendingStrategy<UnblockNIDEmailData>>();
            var marker = Unique("Unblock ");
            // The Direction HTML contains the national id. The assertions below find that id in
            // the mail along with both recipients.
            await strategy.Send(ServiceLanguage.English, new UnblockNIDEmailData { NationalId = "1098765432", Client = new Client { Id = 7 }, Title = marker, Direction = "<p>Please free 1098765432</p>" });
            var mail = BackEndFixture.ReceivedMail(marker);
            Assert.Contains("bss-support@torrorex.local", mail);
            Assert.Contains("bss-cc@torrorex.local", mail);
            Assert.Contains("1098765432", mail);

            var skipped = Unique("Unblock ");
            // Without a NationalId the strategy sends nothing, so no mail with this marker ever
            // arrives.
            await strategy.Send(ServiceLanguage.English, new UnblockNIDEmailData { Client = new Client { Id = 8 }, Title = skipped, Direction = "none" });
            Assert.Null(BackEndFixture.ReceivedMail(skipped));
        }

        /// <summary>
        /// Entertainments link to six stored images, and only active ones reach the app's list for
        /// each language and type.
        /// </summary>
        [Fact]
        public async Task EntertainmentsAreManagedAndTheAppSeesTheActiveOnesByType()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var images = new List<Attachment>();
            // Stores six attachments in this order: list image, details image, home image, each in
            // English and then Arabic. The Arabic slots also use the En categories, and the
            // indices used below rely on this order.
            foreach (var (category, language) in new[] { (AttachmentCategory.EntertainmentEnImage, ServiceLanguage.English), (AttachmentCategory.EntertainmentEnImage, ServiceLanguage.Arabic), (AttachmentCategory.EntertainmentDetailsEnglish, ServiceLanguage.English), (AttachmentCategory.EntertainmentDetailsEnglish, ServiceLanguage.Arabic), (AttachmentCategory.EntertainmentHomeImageEn, ServiceLanguage.English), (AttachmentCategory.EntertainmentHomeImageEn, ServiceLanguage.Arabic) })
            {
                images.Add(await StoredAttachment(services, category, language));
            }
            var entertainments = services.GetEntertainmentService();
            var name = Unique("Games ");
            var request = new EntertainmentRequest
            {
                NameEN = name, NameAR = "ألعاب", Price = 30, DetailsEN = "Play", DetailsAR = "العب", SubscribeURL = "https://games.example/subscribe", IsActive = true, Type = EntertainmentType.Games,
                ImageIdEn = images[0].Id, ImageIdAr = images[1].Id, DetailsImageIdEn = images[2].Id, DetailsImageIdAr = images[3].Id, HomeImageIdEn = images[4].Id, HomeImageIdAr = images[5].Id
            };
            var created = await entertainments.Create(request);
            // The Arabic list image URL is copied from attachment 1 when the entertainment is
            // created.
            Assert.Equal(images[1].FileUrl, created.ImageUrlAr);
            // Creating the entertainment also writes its id onto the linked attachments, shown
            // here on the Arabic home image.
            Assert.Equal(created.Id, (await services.GetAttachmentRepository().Find(images[5].Id)).EntertainmenteId);
            Assert.Equal(created.Id, Assert.Single((await entertainments.GetAll(new EntertainmentParameters { Search = name })).Items).Id);
            Assert.Equal(1, (await entertainments.GetTotals(new EntertainmentParameters { Search = name })).Count);
            // In the Arabic list, the new entertainment's Name holds its Arabic name.
            Assert.Contains((await entertainments.GetAll(ServiceLanguage.Arabic)).Items, e => e.Id == created.Id && e.Name == "ألعاب");
            var details = await entertainments.GetEntertainmentDetails(created.Id, ServiceLanguage.English);
            // The English details return the English text, the English details image and the
            // language code "en".
            Assert.Equal(("Play", images[2].FileUrl, "en"), (details.Details, details.DetailsImageUrl, details.Language));
            Assert.Equal("العب", (await entertainments.GetEntertainmentByType(EntertainmentType.Games, ServiceLanguage.Arabic)).Details);

            // The replacement image is stored as Arabic even though it goes into the English slot
            // below.
            var newImage = await StoredAttachment(services, AttachmentCategory.EntertainmentEnImage, ServiceLanguage.Arabic);
            request.Id = created.Id;
            request.ImageIdEn = newImage.Id;
            request.NameEN = name + " updated";
            await entertainments.Update(request);
            var updated = await entertainments.Get(created.Id);
            Assert.Equal((name + " updated", newImage.FileUrl), (updated.NameEN, updated.ImageUrlEn));
            var swapped = await services.GetAttachmentRepository().Find(newImage.Id);
            // After the update, the new image points at this entertainment and its language has
            // been rewritten to English to match its slot.
            Assert.Equal((created.Id, ServiceLanguage.English), (swapped.EntertainmenteId, swapped.FileLanguage));
            // The image that was replaced is unlinked, with its entertainment id set back to null,
            // rather than deleted.
            Assert.Null((await services.GetAttachmentRepository().Find(images[0].Id)).EntertainmenteId);

            request.IsActive = false;
            await entertainments.Update(request);
            // Setting IsActive to false and updating removes the entertainment from the app's
            // list.
            Assert.DoesNotContain((await entertainments.GetAll(ServiceLanguage.English)).Items, e => e.Id == created.Id);
            await entertainments.Delete(created.Id);
            Assert.Equal(KSAExceptionCode.Entertainment.NotFound, (await Assert.ThrowsAsync<KSAException>(() => entertainments.Get(created.Id))).Code);
            // Deletes all seven attachments in one call, including the replacement image.
            await services.GetAttachmentRepository().Delete(images.Append(newImage));
        }

        /// <summary>
        /// Creation fails with AttachmentNotFound when any image slot is left empty. Here only
        /// HomeImageIdAr is left out.
        /// </summary>
        [Fact]
        public async Task EntertainmentsNeedEveryImage()
        {
            using var scope = _fixture.Scope();
            var image = await StoredAttachment(scope.ServiceProvider, AttachmentCategory.EntertainmentEnImage, ServiceLanguage.English);
            // The same attachment id fills the five slots that are set, and the request still
            // fails on the one that is missing.
            var request = new EntertainmentRequest { NameEN = "Music", ImageIdEn = image.Id, ImageIdAr = image.Id, DetailsImageIdEn = image.Id, DetailsImageIdAr = image.Id, HomeImageIdEn = image.Id };
            var missing = await Assert.ThrowsAsync<KSAException>(() => scope.ServiceProvider.GetEntertainmentService().Create(request));
            Assert.Equal(KSAExceptionCode.General.AttachmentNotFound, missing.Code);
            await scope.ServiceProvider.GetAttachmentRepository().Delete(image);
        }

        /// <summary>
        /// Videos are read from the video API the service is configured against. Only videos whose
        /// picture is active are returned.
        /// </summary>
        [Fact]
        public async Task VideosComeFromTheVideoApiWithAnActivePictureOnly()
        {
            using var scope = _fixture.Scope();
            using var http = new HttpClient();
            // The token and the base URL from the test configuration let the test add videos
            // directly to the API the service reads from.
            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", "local-vimeo-token");
            var videosUrl = _fixture.Configuration["VimeoConfig:BaseUrl"] + "me/videos";
            var shown = Unique("Launch ");
            var hidden = Unique("Draft ");
            (await http.PostAsJsonAsync(videosUrl, new { name = shown, link = "https://videos.example/1", pictures = new { uri = "/videos/1/pictures/1", active = true } })).EnsureSuccessStatusCode();
            (await http.PostAsJsonAsync(videosUrl, new { name = hidden, link = "https://videos.example/2", pictures = new { uri = "/videos/2/pictures/1", active = false } })).EnsureSuccessStatusCode();

            var videos = await scope.ServiceProvider.GetVideoAPIService().GetVideos();
            Assert.Contains(videos.data, v => v.name == shown && v.link == "https://videos.example/1");
            // The second video's picture has active false, so it must not appear in the service's
            // result.
            Assert.DoesNotContain(videos.data, v => v.name == hidden);
            // total is counted after the filter, so it equals the number of videos actually
            // returned.
            Assert.Equal(videos.data.Count, videos.total);
        }

        /// <summary>
        /// Web-view attachments store a URL instead of a file. They are accepted only for https
        /// embed links in carousel categories.
        /// </summary>
        [Fact]
        public async Task WebViewAttachmentsTakeEmbeddedHttpsVideosForCarousels()
        {
            using var scope = _fixture.Scope();
            var attachments = scope.ServiceProvider.GetAttachmentService();
            const string url = "https://www.videos.example/embed/123";
            var webView = await attachments.CreateWebViewAttachment(new AttachmentWebViewSendModel { Url = url, Category = AttachmentCategory.CarouselNews, Language = ServiceLanguage.Arabic }, 1);
            var stored = await scope.ServiceProvider.GetAttachmentRepository().Find(webView.Id);
            // The URL is kept as it was given, the type is WebView, and the requested Arabic
            // language is kept.
            Assert.Equal((url, AttachmentFileType.WebView, ServiceLanguage.Arabic), (stored.FileUrl, stored.UploadedFileType, stored.FileLanguage));
            await scope.ServiceProvider.GetAttachmentRepository().Delete(stored);

            var http = new AttachmentWebViewSendModel { Url = "http://www.videos.example/embed/123", Category = AttachmentCategory.CarouselNews };
            // A plain http address is refused with FileTypeNotSupported, even though its path is
            // an embed path.
            Assert.Equal(KSAExceptionCode.Upload.FileTypeNotSupported, (await Assert.ThrowsAsync<KSAException>(() => attachments.CreateWebViewAttachment(http, 1))).Code);
            var notEmbedded = new AttachmentWebViewSendModel { Url = "https://www.videos.example/watch/123", Category = AttachmentCategory.CarouselNews };
            // An https URL whose path is not an embed path is refused with the same
            // FileTypeNotSupported code.
            Assert.Equal(KSAExceptionCode.Upload.FileTypeNotSupported, (await Assert.ThrowsAsync<KSAException>(() => attachments.CreateWebViewAttachment(notEmbedded, 1))).Code);
            var notCarousel = new AttachmentWebViewSendModel { Url = url, Category = AttachmentCategory.Product };
            // A valid embed URL in a non-carousel category such as Product fails with a different
            // code, UploadFailed.
            Assert.Equal(KSAExceptionCode.Upload.UploadFailed, (await Assert.ThrowsAsync<KSAException>(() => attachments.CreateWebViewAttachment(notCarousel, 1))).Code);
        }

        /// <summary>
        /// Returns the local attachments folder for English files of the given kind, found beside
        /// the entry assembly. It creates the folder first, so tests can count or write files even
        /// before any upload has happened.
        /// </summary>
        private static string LocalFolder(string folder)
        {
            var path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "attachments", "English", folder);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Produces a small real image, 40 by 30 pixels, encoded in the requested format. This
        /// gives CreateAttachment bytes it can recognise as that kind.
        /// </summary>
        private static byte[] Image(System.Drawing.Imaging.ImageFormat format)
        {
            using var bitmap = new System.Drawing.Bitmap(40, 30);
            using var stream = new MemoryStream();
            bitmap.Save(stream, format);
            return stream.ToArray();
        }

        /// <summary>
        /// An uploaded image is saved under a guid file name in the local folder, copied byte for
        /// byte to the remote folder, and recorded in the repository.
        /// </summary>
        [Fact]
        public async Task ImagesAreSavedHereAndCopiedToTheOtherServersBySftp()
        {
            using var scope = _fixture.Scope();
            var attachments = scope.ServiceProvider.GetAttachmentService();
            var folder = LocalFolder("product");
            var png = Image(System.Drawing.Imaging.ImageFormat.Png);
            var image = await attachments.CreateAttachment(png, AttachmentCategory.Product, 1, ServiceLanguage.English);
            Assert.Equal(image.Guid + ".png", image.FileName);
            // The extension is returned as "Png" while the file name ends in ".png". The URL is
            // built from the base address, the language folder, the category folder and the file
            // name.
            Assert.Equal(("Png", AttachmentFileType.Image, "http://127.0.0.1:5000/attachments/English/product/" + image.FileName), (image.Extension, image.UploadedFileType, image.FileUrl));
            Assert.True(File.Exists(Path.Combine(folder, image.FileName)));
            // Reads the copy from the remote server's product folder. Its bytes must equal the
            // uploaded PNG exactly.
            Assert.Equal(png, File.ReadAllBytes(Path.Combine("/srv/torrorex/English/product", image.FileName)));
            Assert.Equal(image.Id, (await scope.ServiceProvider.GetAttachmentRepository().Find(image.Id)).Id);

            var jpeg = await attachments.CreateAttachment(Image(System.Drawing.Imaging.ImageFormat.Jpeg), AttachmentCategory.Product, 1, ServiceLanguage.English);
            // A JPEG is named with a ".jpeg" extension and is copied to the remote folder as well.
            Assert.Equal(jpeg.Guid + ".jpeg", jpeg.FileName);
            Assert.True(File.Exists(Path.Combine("/srv/torrorex/English/product", jpeg.FileName)));
            // Eight bytes that the service does not recognise as an image fail with UploadFailed.
            var text = await Assert.ThrowsAsync<KSAException>(() => attachments.CreateAttachment(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, AttachmentCategory.Product, 1, ServiceLanguage.English));
            Assert.Equal(KSAExceptionCode.Upload.UploadFailed, text.Code);
            await scope.ServiceProvider.GetAttachmentRepository().Delete(new[] { image, jpeg });
        }

        /// <summary>
        /// Checks that the upload does not copy to a remote entry that points at this machine, and
        /// that it fails when a remote server cannot be reached.
        /// </summary>
        [Fact]
        public async Task UploadsSkipThisMachineAndFailWhenAServerIsDown()
        {
            using var scope = _fixture.Scope();
            var attachments = scope.ServiceProvider.GetAttachmentService();
            LocalFolder("product");
            // The settings object is changed in place. The finally block puts the original server
            // list back so that later uploads copy as before.
            var general = scope.ServiceProvider.GetRequiredService<Microsoft.Extensions.Options.IOptions<ConfigurationSettings>>().Value.General;
            var servers = general.RemoteServers;
            try
            {
                // With this machine's own address as the only remote server, the upload succeeds
                // but no remote copy is made.
                general.RemoteServers = TorroRex.Services.Helpers.IPAddressHelper.GetCurrentMachineIP() + ":2222";
                var local = await attachments.CreateAttachment(Image(System.Drawing.Imaging.ImageFormat.Png), AttachmentCategory.Product, 1, ServiceLanguage.English);
                Assert.False(File.Exists(Path.Combine("/srv/torrorex/English/product", local.FileName)));
                await scope.ServiceProvider.GetAttachmentRepository().Delete(local);

                // With a server that is expected to be unreachable, the upload fails with
                // SFTPUploadFailed.
                general.RemoteServers = "127.0.0.2:2223";
                var down = await Assert.ThrowsAsync<KSAException>(() => attachments.CreateAttachment(Image(System.Drawing.Imaging.ImageFormat.Png), AttachmentCategory.Product, 1, ServiceLanguage.English));
                Assert.Equal(KSAExceptionCode.Attachment.SFTPUploadFailed, down.Code);
            }
            finally
            {
                general.RemoteServers = servers;
            }
        }

        // A teaser video's thumbnail is cut by ffmpeg.exe, which the first commit looks for beside the program (Windows).
        [Fact]
        public async Task TeaserVideosMustBeMp4AndAreSavedBeforeTheirThumbnail()
        {
            using var scope = _fixture.Scope();
            var attachments = scope.ServiceProvider.GetAttachmentService();
            // A null file fails with FileNotProvided. Sixteen zero bytes are not recognised as MP4
            // and fail with FileTypeNotSupported.
            Assert.Equal(KSAExceptionCode.Upload.FileNotProvided, (await Assert.ThrowsAsync<KSAException>(() => attachments.CreateTeaserVideoAttachments(null, 1, ServiceLanguage.English))).Code);
            Assert.Equal(KSAExceptionCode.Upload.FileTypeNotSupported, (await Assert.ThrowsAsync<KSAException>(() => attachments.CreateTeaserVideoAttachments(new byte[16], 1, ServiceLanguage.English))).Code);

            var folder = LocalFolder("benefit");
            // Counts the .mp4 files first, so the check below can show that exactly one video was
            // written.
            var before = Directory.GetFiles(folder, "*.mp4").Length;
            var mp4 = new byte[] { 0, 0, 0, 24, 102, 116, 121, 112, 105, 115, 111, 109, 0, 0, 2, 0 };
            // The video is written first, and then the thumbnail step fails with
            // ThumbnailCreationFailed. The saved video stays in the folder, so the count goes up
            // by one.
            var noThumbnail = await Assert.ThrowsAsync<KSAException>(() => attachments.CreateTeaserVideoAttachments(mp4, 1, ServiceLanguage.English));
            Assert.Equal(KSAExceptionCode.Upload.ThumbnailCreationFailed, noThumbnail.Code);
            Assert.Equal(before + 1, Directory.GetFiles(folder, "*.mp4").Length);
        }

        /// <summary>
        /// Checks that attachments belonging to no owner are removed with their files, while an
        /// attachment with an owner is kept.
        /// </summary>
        [Fact]
        public async Task DetachedAttachmentsAndTheirFilesAreDeleted()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var repository = services.GetAttachmentRepository();
            var detached = await StoredAttachment(services, AttachmentCategory.Product, ServiceLanguage.English);
            var kept = await StoredAttachment(services, AttachmentCategory.Product, ServiceLanguage.English);
            // Setting a ProductId is all that keeps this attachment from counting as detached.
            kept.ProductId = 5;
            await repository.Update(kept);
            var folder = LocalFolder("product");
            // Writes a one-byte file under the detached attachment's name, so the test can check
            // that the file is deleted along with the row.
            File.WriteAllBytes(Path.Combine(folder, detached.FileName), new byte[] { 1 });
            // A web view has no file of its own.
            var webView = await services.GetAttachmentService().CreateWebViewAttachment(new AttachmentWebViewSendModel { Url = "https://www.videos.example/embed/7", Category = AttachmentCategory.CarouselNews, Language = ServiceLanguage.English }, 1);

            // The call deletes both the row and the file for the detached attachment, and the
            // file-less web view row as well.
            await services.GetAttachmentService().DeleteDetachedAttachments();
            Assert.False(File.Exists(Path.Combine(folder, detached.FileName)));
            Assert.Null(await repository.Find(detached.Id));
            Assert.Null(await repository.Find(webView.Id));
            Assert.NotNull(await repository.Find(kept.Id));
            await repository.Delete(kept);
        }

        /// <summary>
        /// Checks that a page name resolves to its stored URL with any extra path kept, and that
        /// each visit is logged.
        /// </summary>
        [Fact]
        public async Task DeepLinksResolveTheirPageAndVisitsAreLogged()
        {
            using var scope = _fixture.Scope();
            // A random six-character suffix keeps this page name from matching pages stored by
            // other runs.
            var page = "offers" + Guid.NewGuid().ToString("N").Substring(0, 6);
            await scope.ServiceProvider.GetDeepLinkingUrlRepository().Add(new DeepLinkingUrl { Page = page, Url = "https://app.torrorex.local/offers" });
            var links = scope.ServiceProvider.GetRequiredService<Services.Services.Contracts.IDeepLinkingService>();

            // The input has a leading space, the page name in upper case, and "/42" on the end. It
            // still resolves to the stored Url with "/42" appended, so the match is trimmed and
            // ignores case.
            Assert.Equal("https://app.torrorex.local/offers/42", (await links.GetUrl(" " + page.ToUpper() + "/42")).Url);
            // An unknown page fails with UrlNullOrEmpty, and a null request fails with
            // RequestNull.
            Assert.Equal(KSAExceptionCode.DeepLinking.UrlNullOrEmpty, (await Assert.ThrowsAsync<KSAException>(() => links.GetUrl("nowhere"))).Code);
            Assert.Equal(KSAExceptionCode.General.RequestNull, (await Assert.ThrowsAsync<KSAException>(() => links.GetUrl(null))).Code);

            await links.DeepLinkingLog(new Entities.API.Models.DeepLinking.DeepLinkingLogRequest { Msisdn = "512345678", Page = page, Url = "https://app.torrorex.local/offers" }, 77);
            Assert.Contains(await scope.ServiceProvider.GetDeepLinkingLogRepository().GetAll(), l => l.Page == page && l.ClientId == 77);
            // One log call leaves two records: a log row with the page and client 77, and an event
            // row for client 77 whose Parameters mention the page.
            Assert.Contains(await scope.ServiceProvider.GetAdjustEventRepository().GetAll(), e => e.ClientId == 77 && e.Parameters.Contains(page));
        }
    

        /// <summary>
        /// A created product appears in the app list only once OTO offers it, and it comes back
        /// with its images in the requested language.
        /// </summary>
        [Fact]
        public async Task ProductsShowWhileOtoSellsThemWithTheirImages()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var products = services.GetRequiredService<TorroRex.Services.Services.Contracts.IProductService>();
            var english = await StoredAttachment(services, AttachmentCategory.Product, ServiceLanguage.English);
            var arabic = await StoredAttachment(services, AttachmentCategory.Product, ServiceLanguage.Arabic);
            // The random eight digits after the prefix keep this barcode and SKU from matching
            // products from other runs.
            var barcode = "6287" + Random.Shared.Next(10000000, 99999999);
            var product = await products.Create(new Entities.API.Models.ProductModels.CreateProductRequest { Name = "Router", TitleEN = "Router", TitleAR = "راوتر", DescriptionEN = "Fast", DescriptionAR = "سريع", Price = 199, Barcode = barcode, SKU = barcode, EnglishImageIds = new[] { english.Id }, ArabicImageIds = new[] { arabic.Id } });

            // Straight after Create, the product is not yet in the Arabic list.
            Assert.DoesNotContain((await products.GetProductsList(ServiceLanguage.Arabic)).Items, p => p.Id == product.Id);
            // Adds an entry keyed by the product's name, a space and the barcode, with the same
            // price of 199. After this, the Arabic list includes the product.
            TorroRex.StandIns.OTOStandIn.Products["Router " + barcode] = new TorroRex.StandIns.OTOStandIn.Product("Router " + barcode, barcode, 199);
            Assert.Equal("راوتر", (await products.GetProductsList(ServiceLanguage.Arabic)).Items.Single(p => p.Id == product.Id).Title);
            var detailed = await products.GetDetailed(product.Id, ServiceLanguage.English);
            // The English detail view has the English title and exactly one photo, the English
            // image.
            Assert.Equal(("Router", english.FileUrl), (detailed.Title, detailed.Photos.Single().Url));

            // Using the English image as the Arabic image as well is refused with InvalidIds.
            Assert.Equal(KSAExceptionCode.Attachment.InvalidIds, (await Assert.ThrowsAsync<KSAException>(() => products.Create(new Entities.API.Models.ProductModels.CreateProductRequest { Name = "Bad", EnglishImageIds = new[] { english.Id }, ArabicImageIds = new[] { english.Id } }))).Code);
        }
    }
}
