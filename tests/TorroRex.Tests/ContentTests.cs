/*
 * Integration tests that drive the content services through a dependency-injection scope from a
 * shared back-end fixture and check what they store, list and reject. Each test creates its own
 * records, usually with GUID-suffixed names so reruns against the same data do not collide. It
 * then reads the records back through the service, and sometimes through the repository, and
 * asserts the error codes for missing, null or incomplete requests. Two tests change shared state
 * (a configuration flag and a temporary directory) and restore or remove it in finally blocks. The
 * last test exports a small typed list to Excel and opens the bytes with ClosedXML to inspect the
 * cells.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.BlacklistedNationalIDModels;
using TorroRex.Entities.API.Models.CountryModels;
using TorroRex.Entities.API.Models.ESimInstallationInstructionModels;
using TorroRex.Entities.API.Models.FAQModels;
using TorroRex.Entities.API.Models.FAQModels.Mobile;
using TorroRex.Entities.API.Models.FAQTagModels;
using TorroRex.Entities.API.Models.GlobalSettingsModels;
using TorroRex.Entities.API.Models.Master.Request;
using TorroRex.Entities.API.Models.OperatorModels;
using TorroRex.Entities.API.Models.RoamingTariffModels;
using TorroRex.Entities.API.Models.WebsiteMetadataModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Attributes;
using TorroRex.Entities.Database;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services;
using Xunit;

namespace TorroRex.Tests
{
    [Collection("BackEnd")]
    public partial class ContentTests
    {
        /// <summary>
        /// Shared by every test in the "BackEnd" collection, so data and configuration changed here
        /// are seen by the other tests in that collection.
        /// </summary>
        private readonly BackEndFixture _fixture;

        public ContentTests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Appends the first 8 of the 32 hex digits of a new GUID ("N" format has no hyphens). For
        /// example, Unique("Billing") yields something like "Billing3f2a9c1d", which keeps search
        /// and count assertions limited to this run's rows.
        /// </summary>
        private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public async Task FaqTagsAndFaqsAreManagedAndTheMobileListFollowsChanges()
        {
            using var scope = _fixture.Scope();
            var tags = scope.ServiceProvider.GetFAQTagService();
            var faqs = scope.ServiceProvider.GetFAQService();
            var tag = await tags.Create(new CreateFAQTagRequest { NameEN = Unique("Billing"), NameAR = "فواتير" });
            // An empty NameEN is sent on purpose: the assertion below expects the stored English
            // name to stay as created while the Arabic name changes.
            await tags.Update(new UpdateFAQTagRequest { Id = tag.Id, NameEN = "", NameAR = "الفواتير" });
            var stored = await tags.Get(tag.Id);
            Assert.Equal((tag.NameEN, "الفواتير"), (stored.NameEN, stored.NameAR));

            var question = Unique("How to pay ");
            // The English count taken before creation is the baseline. The Arabic list afterwards
            // must be one larger, so both languages list the same FAQs.
            var before = (await faqs.GetAll(ServiceLanguage.English)).Items.Count();
            var faq = await faqs.Create(new CreateFAQRequest { QuestionEN = question, QuestionAR = "كيف", AnswerEN = "Online", AnswerAR = "عبر", FAQTagId = tag.Id, Status = true });
            var mobile = (await faqs.GetAll(ServiceLanguage.Arabic)).Items.ToList();
            Assert.Equal(before + 1, mobile.Count);
            Assert.Contains(mobile, m => m.Question == "كيف" && m.Answer == "عبر");

            // Searching by the unique question must match exactly one row, and that row carries
            // the tag's English name joined from the tag.
            var view = Assert.Single((await faqs.GetAll(new FAQViewParameters { Search = question })).Items);
            Assert.Equal(tag.NameEN, view.TagNameEN);
            Assert.Equal(1, (await faqs.GetTotals(new FAQViewParameters { Search = question })).Count);

            // Again an empty QuestionEN keeps the old question. Status false takes the FAQ out of
            // the mobile list, so the English count drops back to the baseline.
            await faqs.Update(new UpdateFAQRequest { Id = faq.Id, QuestionEN = "", QuestionAR = "سؤال", AnswerEN = "Card", AnswerAR = "بطاقة", FAQTagId = tag.Id, Status = false });
            Assert.Equal(question, (await faqs.Get(faq.Id)).QuestionEN);
            Assert.Equal(before, (await faqs.GetAll(ServiceLanguage.English)).Items.Count());

            await faqs.Delete(faq.Id);
            // Once the FAQ is deleted, Get throws FAQNotFound. The tag is deleted only after its
            // FAQ is gone, and a missing tag reports FAQTagNull.
            Assert.Equal(KSAExceptionCode.FAQ.FAQNotFound, (await Assert.ThrowsAsync<KSAException>(() => faqs.Get(faq.Id))).Code);
            await tags.Delete(tag.Id);
            Assert.Equal(KSAExceptionCode.FAQTag.FAQTagNull, (await Assert.ThrowsAsync<KSAException>(() => tags.Get(tag.Id))).Code);
        }

        [Fact]
        public async Task FaqsNeedEveryTextAndARequest()
        {
            using var scope = _fixture.Scope();
            var faqs = scope.ServiceProvider.GetFAQService();
            // Three separate failures: a null request gives ValueRequired, a create missing
            // AnswerAR gives FAQFieldsCanNotBeEmpty, and an update of Id -1 gives FAQNotFound.
            Assert.Equal(KSAExceptionCode.General.ValueRequired, (await Assert.ThrowsAsync<KSAException>(() => faqs.Create(null))).Code);
            Assert.Equal(KSAExceptionCode.FAQ.FAQFieldsCanNotBeEmpty, (await Assert.ThrowsAsync<KSAException>(() => faqs.Create(new CreateFAQRequest { QuestionEN = "q", QuestionAR = "q", AnswerEN = "a" }))).Code);
            Assert.Equal(KSAExceptionCode.FAQ.FAQNotFound, (await Assert.ThrowsAsync<KSAException>(() => faqs.Update(new UpdateFAQRequest { Id = -1, QuestionEN = "q", QuestionAR = "q", AnswerEN = "a", AnswerAR = "a" }))).Code);
        }

        [Fact]
        public async Task CountriesOperatorsAndRoamingTariffsWorkTogether()
        {
            using var scope = _fixture.Scope();
            var countries = scope.ServiceProvider.GetCountryService();
            var operators = scope.ServiceProvider.GetOperatorService();
            var tariffs = scope.ServiceProvider.GetRoamingTariffService();

            // The English name has surrounding spaces on purpose, e.g. " Oman 3f2a9c1d". The
            // tariff below must report it trimmed to "Oman 3f2a9c1d".
            var country = await countries.Create(new CountryRequest { NameEN = Unique(" Oman "), NameAR = "عمان", IsGCCCountry = true });
            Assert.Contains((await countries.GetAll()).Items, c => c.Id == country.Id);
            var roaming = await operators.Create(new OperatorRequest { NameEN = Unique("Omantel"), NameAR = "عمانتل", HuaweiId = "H1", IsRoaming = true });
            var local = await operators.Create(new OperatorRequest { NameEN = Unique("Local"), NameAR = "محلي", HuaweiId = "H2", IsRoaming = false });
            // Get lists only operators with IsRoaming set, while GetAll lists every operator,
            // including the local one.
            Assert.Contains((await operators.Get(ServiceLanguage.English)).Items, o => o.Id == roaming.Id);
            Assert.DoesNotContain((await operators.Get(ServiceLanguage.English)).Items, o => o.Id == local.Id);
            Assert.Contains((await operators.GetAll(ServiceLanguage.English)).Items, o => o.Id == local.Id);

            // The trailing 7 becomes the tariff's AddedBy. The service text " Data " is expected
            // back trimmed as "Data".
            var tariff = await tariffs.Add(new AddRoamingTariffModel { CountryId = country.Id, OperatorId = roaming.Id, ServiceEN = " Data ", ServiceAR = "بيانات", PriceEN = "1 SAR", PriceAR = "١ ريال" }, 7);
            Assert.Equal((country.NameEN.Trim(), roaming.NameEN, "Data"), (tariff.CountryEN, tariff.OperatorEN, tariff.ServiceEN));
            var mobile = await tariffs.GetAll(ServiceLanguage.English);
            // The mobile list copies IsGCCCountry from the linked country, and its operator list
            // must hold the roaming operator exactly once.
            Assert.Contains(mobile.RoamingTariffs, t => t.Id == tariff.Id && t.IsGCCCountry);
            Assert.Single(mobile.Operators, o => o.Operator == roaming.NameEN);
            Assert.Equal(1, (await tariffs.GetTotals(new RoamingTariffParameters { CountryId = country.Id })).Count);

            // The entity is read from the repository before the update so its AddedDate can be
            // compared afterwards.
            var added = await scope.ServiceProvider.GetRoamingTariffRepository().Get(tariff.Id);
            await tariffs.Update(new UpdateRoamingTariffModel { Id = tariff.Id, CountryId = country.Id, OperatorId = roaming.Id, ServiceEN = "Calls", PriceEN = "2 SAR" }, 8);
            Assert.Contains((await tariffs.GetAll(ServiceLanguage.English)).RoamingTariffs, t => t.Id == tariff.Id && t.Service == "Calls");
            var updated = await scope.ServiceProvider.GetRoamingTariffRepository().Get(tariff.Id);
            // The update must keep AddedBy 7 and the original AddedDate, and record the update's
            // user 8 as ModifiedBy.
            Assert.Equal((7, added.AddedDate, 8), (updated.AddedBy, updated.AddedDate, updated.ModifiedBy));

            await countries.Delete(country.Id);
            Assert.DoesNotContain((await countries.GetAll()).Items, c => c.Id == country.Id);
            await operators.Delete(local.Id);
            Assert.DoesNotContain((await operators.GetAll(ServiceLanguage.English)).Items, o => o.Id == local.Id);
            await tariffs.Delete(tariff.Id);
            // A deleted tariff reports RoamingTariff01 on Get. Updating a country or an operator
            // with Id -1 reports the codes asserted next.
            Assert.Equal(KSAExceptionCode.RoamingTariff.RoamingTariff01, (await Assert.ThrowsAsync<KSAException>(() => tariffs.Get(tariff.Id))).Code);
            Assert.Equal(KSAExceptionCode.Country.UpdateFailed, (await Assert.ThrowsAsync<KSAException>(() => countries.Update(new CountryRequest { Id = -1 }))).Code);
            Assert.Equal(KSAExceptionCode.Country.CountryNotUpdated, (await Assert.ThrowsAsync<KSAException>(() => operators.Update(new OperatorRequest { Id = -1 }))).Code);
        }

        [Fact]
        public async Task RoamingDetailsAreCreatedOnceThenUpdated()
        {
            using var scope = _fixture.Scope();
            var details = scope.ServiceProvider.GetRoamingDetailsService();
            // Id -1 is used when no details record exists yet. The update creates one, and fields
            // left unset come back empty rather than null.
            await details.Update(new UpdateRoamingDetailsRequest { Id = -1, RoamingTipsEN = "Tips", RoamingTipsAR = "نصائح" });
            var created = await details.Get();
            Assert.Equal(("Tips", ""), (created.RoamingTipsEN, created.AutoPaymentEN));
            await details.Update(new UpdateRoamingDetailsRequest { Id = created.Id, RoamingTipsEN = "New", RoamingTipsAR = "جديد", AutoPaymentEN = "Auto" });
            // The Arabic view returns RoamingTipsAR as RoamingTips. The English auto-payment text
            // set by the second update is read back from Get.
            Assert.Equal(("جديد", "Auto"), ((await details.GetDetails(ServiceLanguage.Arabic)).RoamingTips, (await details.Get()).AutoPaymentEN));
            Assert.Equal(KSAExceptionCode.General.General06, (await Assert.ThrowsAsync<KSAException>(() => details.Update(null))).Code);
        }

        [Fact]
        public async Task GlobalSettingsAreCachedUntilChangedOrCleared()
        {
            using var scope = _fixture.Scope();
            var settings = scope.ServiceProvider.GetGlobalSettingsService();
            var created = await settings.Create(new CreateGlobalSettingsRequest { Key = SettingsType.VatPercentage, Value = "100" });
            Assert.Equal("100", (await settings.GetSettings())[SettingsType.VatPercentage]);

            // Writing through the repository bypasses the service, so GetSettings keeps returning
            // the cached "100" until ClearCache forces a reload that sees "1000".
            await scope.ServiceProvider.GetRequiredService<IGlobalSettingsRepository>().Update(new Settings { Id = created.Id, Key = SettingsType.VatPercentage, Value = "1000" });
            Assert.Equal("100", (await settings.GetSettings())[SettingsType.VatPercentage]);
            settings.ClearCache();
            Assert.Equal("1000", (await settings.GetSettings())[SettingsType.VatPercentage]);

            // An update made through the service is visible at once. Deleting the setting removes
            // its key from the dictionary.
            await settings.Update(new UpdateGlobalSettingsRequest { Id = created.Id, Value = "10" });
            Assert.Equal("10", (await settings.GetSettings())[SettingsType.VatPercentage]);
            Assert.True((await settings.GetTotals(new GlobalSettingsParameters())).Count >= 1);
            await settings.Delete(created.Id);
            Assert.False((await settings.GetSettings()).ContainsKey(SettingsType.VatPercentage));
            // Id 0 is rejected as missing (Settings_Id_Required), while an unknown Id -1 is
            // reported as nonexistent.
            Assert.Equal(KSAExceptionCode.Settings.Settings_Id_Required, (await Assert.ThrowsAsync<KSAException>(() => settings.Get(0))).Code);
            Assert.Equal(KSAExceptionCode.Settings.Settings_Does_Not_Exist, (await Assert.ThrowsAsync<KSAException>(() => settings.Update(new UpdateGlobalSettingsRequest { Id = -1 }))).Code);
        }

        [Fact]
        public async Task ESimInstructionsAreServedByDeviceTypeInTheAskedLanguage()
        {
            using var scope = _fixture.Scope();
            var instructions = scope.ServiceProvider.GetESimInstallationInstructionService();
            // The record is looked up by device type and language, so Android with Arabic returns
            // TextAR.
            var created = await instructions.Create(new CreateESimInstallationInstructionRequestDTO { DeviceType = DeviceType.Android, TextEN = "Open settings", TextAR = "افتح الإعدادات" }, 3);
            Assert.Equal("افتح الإعدادات", (await instructions.GetByDeviceType(DeviceType.Android, ServiceLanguage.Arabic)).InstallationInstructions);
            // The update moves the same record from Android to IOS, and the English lookup for IOS
            // then returns its new TextEN.
            await instructions.Update(new UpdateESimInstallationInstructionRequestDTO { Id = created.Id, DeviceType = DeviceType.IOS, TextEN = "Scan", TextAR = "امسح" }, 3);
            Assert.Equal("Scan", (await instructions.GetByDeviceType(DeviceType.IOS, ServiceLanguage.English)).InstallationInstructions);
            await instructions.Delete(created.Id);
            // Deleting an already deleted instruction throws NoInstructionFound. A null create
            // request throws General_InvalidRequest.
            Assert.Equal(KSAExceptionCode.ESimInstallationInstruction_NoInstructionFound, (await Assert.ThrowsAsync<KSAException>(() => instructions.Delete(created.Id))).Code);
            Assert.Equal(KSAExceptionCode.General_InvalidRequest, (await Assert.ThrowsAsync<KSAException>(() => instructions.Create(null, 1))).Code);
        }

        [Fact]
        public async Task BlacklistedNationalIdsAreManagedAndLookedUp()
        {
            using var scope = _fixture.Scope();
            var blacklist = scope.ServiceProvider.GetBlacklistedNationalIDService();
            // A digit prefix plus 8 hex characters, so the value is unique per run.
            var nid = Unique("1");
            var created = await blacklist.Create(new CreateBlacklistedNationalIDRequest { NationalId = nid }, 5);
            Assert.True(await blacklist.IsBlackListed(nid));
            Assert.Equal(created.Id, (await blacklist.GetByNationalID(nid)).Id);
            // Changing the stored number means the old value is no longer blacklisted, while the
            // new value appears in GetAll.
            await blacklist.Update(new UpdateBlacklistedNationalIDRequest { Id = created.Id, NationalId = nid + "9" }, 5);
            Assert.False(await blacklist.IsBlackListed(nid));
            Assert.Contains((await blacklist.GetAll()).Items, b => b.NationalId == nid + "9");
            await blacklist.Delete(created.Id);
            // Deleting the same record twice throws NotFound. A null create request throws
            // InvalidParameters.
            Assert.Equal(KSAExceptionCode.BlacklistedNationalID.NotFound, (await Assert.ThrowsAsync<KSAException>(() => blacklist.Delete(created.Id))).Code);
            Assert.Equal(KSAExceptionCode.General.InvalidParameters, (await Assert.ThrowsAsync<KSAException>(() => blacklist.Create(null, 5))).Code);
        }

        [Fact]
        public async Task WebsiteMetadataIsManagedAndListedPerLanguage()
        {
            using var scope = _fixture.Scope();
            var metadata = scope.ServiceProvider.GetWebsiteMetadataService();
            var page = Unique("/plans");
            var created = await metadata.Create(new CreateWebsiteMetadataRequest { Page = page, TitleEN = "Plans", TitleAR = "الباقات" });
            // The Arabic list maps TitleAR to Title for the unique page.
            Assert.Contains((await metadata.GetMetadataList(ServiceLanguage.Arabic)).Items, m => m.Page == page && m.Title == "الباقات");
            // Only TitleEN is sent. The English list must then show "Offers", and a search by page
            // must count exactly one row.
            await metadata.Update(new UpdateWebsiteMetadataRequest { Id = created.Id, Page = page, TitleEN = "Offers" });
            Assert.Equal("Offers", (await metadata.Get(created.Id)).TitleEN);
            Assert.Contains((await metadata.GetMetadataList(ServiceLanguage.English)).Items, m => m.Title == "Offers");
            Assert.Equal(1, (await metadata.GetTotals(new WebParameters { Search = page })).Count);
            await metadata.Delete(created.Id);
            Assert.Equal(KSAExceptionCode.WebsiteMetadata.WebsiteMetadataNotExist, (await Assert.ThrowsAsync<KSAException>(() => metadata.Get(created.Id))).Code);
        }

        [Fact]
        public async Task LookupListsComeFromTheirTables()
        {
            using var scope = _fixture.Scope();
            // The reason is inserted through the repository. Both the reasons service and the
            // client service must return it, with ReasonAr for Arabic and ReasonEn for English.
            var reason = await scope.ServiceProvider.GetRequiredService<ILineTerminationReasonRepository>().Add(new LineTerminationReason { ReasonEn = "Moving", ReasonAr = "انتقال" });
            Assert.Contains(await scope.ServiceProvider.GetLineTerminationReasonService().GetReasons(ServiceLanguage.Arabic), r => r.reasonId == reason.Id && r.reason == "انتقال");
            Assert.Contains(await ((ClientService)scope.ServiceProvider.GetClientService()).GetCancelLineReasons(ServiceLanguage.English), r => r.reasonId == reason.Id && r.reason == "Moving");
            // The social-media entry is added through its repository, and the Arabic service list
            // must return NameAR as Name.
            var social = await scope.ServiceProvider.GetRequiredService<ISocialMediaLookupRepository>().Add(new SocialMediaLookup { NameEN = "X", NameAR = "إكس", Url = "https://x.example" });
            Assert.Contains((await scope.ServiceProvider.GetSocialMediaLookupService().GetAllSocialMediaLookup(ServiceLanguage.Arabic)).Items, s => s.Id == social.Id && s.Name == "إكس");
        }

        [Fact]
        public async Task OutgoingLogEntriesAreStoredOnlyWhenLoggingIsOn()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetOutgoingLogEntryService();
            var repository = scope.ServiceProvider.GetRequiredService<IOutgoingLogEntryRepository>();
            var url = Unique("http://127.0.0.1/x/");
            // With logging on, as the fixture starts it, one entry for the unique URL is stored.
            await service.Add(new OutgoingLogEntry { Url = url, Method = "GET", CreationDate = DateTime.UtcNow });
            Assert.Single(await repository.GetAll(), e => e.Url == url);
            var config = scope.ServiceProvider.GetRequiredService<TorroRex.Common.Configuration.ConfigurationSettings>();
            // The flag lives on the configuration object shared through the fixture, so finally
            // turns it back on for the other tests in the collection.
            config.General.EnableLogOutgoingRequestsAndResponses = false;
            try
            {
                await service.Add(new OutgoingLogEntry { Url = url, Method = "POST", CreationDate = DateTime.UtcNow });
                // The POST entry added while logging is off must not be stored, so only the
                // earlier GET entry remains.
                Assert.Single(await repository.GetAll(), e => e.Url == url);
            }
            finally
            {
                config.General.EnableLogOutgoingRequestsAndResponses = true;
            }
        }

        [Fact]
        public void OldLogsAreZippedAndBillFilesCleared()
        {
            using var scope = _fixture.Scope();
            // A fresh temporary directory holds three files with different write times: today, two
            // days old and thirty days old.
            var dir = Directory.CreateTempSubdirectory("torrorex-logs").FullName;
            try
            {
                var old = Path.Combine(dir, "app-1.log");
                File.WriteAllText(old, "old");
                File.SetLastWriteTime(old, DateTime.Now.Date.AddDays(-2));
                var today = Path.Combine(dir, "app-2.log");
                File.WriteAllText(today, "today");
                var ancient = Path.Combine(dir, "app-0.log");
                File.WriteAllText(ancient, "ancient");
                File.SetLastWriteTime(ancient, DateTime.Now.Date.AddDays(-30));

                // With unit "Days" and value 7, the test expects the two-day-old file to be
                // replaced by "app-1.log.zip" holding a single "app-1.log" entry. Today's file and
                // the thirty-day-old file stay unzipped.
                scope.ServiceProvider.GetArchivingLogsService().ArchiveLogs(dir, "Days", 7);
                Assert.False(File.Exists(old));
                using (var zip = ZipFile.OpenRead(old + ".zip"))
                {
                    Assert.Equal("app-1.log", Assert.Single(zip.Entries).Name);
                }
                Assert.True(File.Exists(today) && File.Exists(ancient));

                // The same directory, now also holding the zip, must be emptied of files by
                // DeleteAllBillFiles.
                scope.ServiceProvider.GetBillFilesSettingsService().DeleteAllBillFiles(dir);
                Assert.Empty(Directory.GetFiles(dir));
            }
            finally
            {
                // The static Serilog logger is flushed and closed before the directory and its
                // contents are removed recursively.
                Serilog.Log.CloseAndFlush();
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Test row type for the Excel export. Order on XlsFormat puts Name in column 1 and Amount
        /// in column 2. Hidden has no attribute, and Export leaves no third column.
        /// </summary>
        public class ExportRow
        {
            [XlsFormat(Header = "Amount", Format = "0.00", Order = 2)]
            public decimal Amount { get; set; }

            [XlsFormat(Header = "Customer", Order = 1)]
            public string Name { get; set; }

            public string Hidden { get; set; }
        }

        [Fact]
        public void ExcelExportWritesTheMarkedColumnsInOrder()
        {
            using var scope = _fixture.Scope();
            var export = scope.ServiceProvider.GetExcelExportService();
            var rows = new List<ExportRow> { new ExportRow { Name = "Ali", Amount = 12.5m, Hidden = "x" } };

            using (var book = new XLWorkbook(new MemoryStream(export.Export("Orders", rows))))
            {
                var sheet = book.Worksheet("Orders");
                Assert.Equal(("Customer", "Amount", ""), (sheet.Cell(1, 1).GetString(), sheet.Cell(1, 2).GetString(), sheet.Cell(1, 3).GetString()));
                // Row 2 holds the data: Amount is written as the number 12.5 with the attribute's
                // "0.00" number format, not as text.
                Assert.Equal(("Ali", 12.5, "0.00"), (sheet.Cell(2, 1).GetString(), sheet.Cell(2, 2).GetDouble(), sheet.Cell(2, 2).Style.NumberFormat.Format));
            }
            using (var book = new XLWorkbook(new MemoryStream(export.ExportV2("All", rows))))
            {
                // ExportV2 uses three columns for the same three-property row, unlike Export's two
                // marked columns.
                Assert.Equal(3, book.Worksheet("All").LastColumnUsed().ColumnNumber());
            }
        }
    }
}
