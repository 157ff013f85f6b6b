/*
 * Runs the sign-in and account services against a shared back end and checks what they do. Each
 * test opens a scope from the fixture, resolves services from it and seeds rows through
 * repositories. It then calls a service and checks the result, the stored rows, or what arrived in
 * the mail directory and in SmscStandIn.Received. All tests share one database and one message
 * log, so each makes its phone numbers, emails and city names unique with Random.Shared or a new
 * Guid, and filters its assertions by them. Codes sent by SMS or mail are read back with regular
 * expressions before the validating call that needs them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.AppVersionModels;
using TorroRex.Entities.API.Models.Auth;
using TorroRex.Entities.API.Models.Auth.Open;
using TorroRex.Entities.API.Models.EarlyAccessCodeModels;
using TorroRex.Entities.API.Models.UserModels;
using TorroRex.Entities.API.Models.ContactUsModels.Requests;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.GamingModels;
using TorroRex.Entities.API.Models.SecurityPINModels;
using TorroRex.Entities.API.Models.SmsModels;
using TorroRex.Entities.API.Models.StoreModels.Mobile;
using TorroRex.Entities.API.Models.StoreTypeModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Services.Base;
using TorroRex.StandIns;
using Xunit;

namespace TorroRex.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another and gives them the same fixture
    /// instance. State left by one test, such as rows, mails and received SMS, is therefore visible
    /// to the next.
    /// </summary>
    [Collection("BackEnd")]
    public class SignInTests
    {
        /// <summary>
        /// The shared fixture. It supplies a fresh dependency-injection scope per test through
        /// Scope(), plus the static mail helpers used below.
        /// </summary>
        private readonly BackEndFixture _fixture;

        public SignInTests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Stores a client with a new Guid and a random nine-digit number starting with 5.
        /// Random.Next excludes its upper bound, so the digits after the 5 run from 10000000 to
        /// 99999998. The stored entity is returned so tests can use its generated Id.
        /// </summary>
        private async Task<Client> AddClient(IServiceProvider services)
        {
            return await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), PhoneNumber = "5" + Random.Shared.Next(10000000, 99999999) });
        }

        [Fact]
        public async Task SessionTokensAreIssuedParsedAndDroppedOnLogout()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetSessionTokenService();
            var client = await AddClient(scope.ServiceProvider);

            // A client token must round-trip through the parse methods. The client id and the
            // Android type come back out of the token string alone, and the expiry is at least 59
            // minutes ahead.
            var token = await service.GenerateToken(client.Id, client.PhoneNumber, SessionTokenType.Android);
            Assert.True(service.IsValidFormat(token.Token));
            Assert.False(service.IsGuestToken(token.Token));
            Assert.Equal(client.Id, service.ParseUserId(token.Token));
            Assert.Equal(SessionTokenType.Android, service.ParseUserType(token.Token));
            Assert.True(token.Expires > DateTime.UtcNow.AddMinutes(59));

            // A guest token is recognised as a guest by IsGuestToken and carries the GuestMobile
            // type, though no client id was given.
            var guest = await service.GenerateGuestTokenMobile();
            Assert.True(service.IsGuestToken(guest.Token));
            Assert.Equal(SessionTokenType.GuestMobile, service.ParseUserType(guest.Token));

            // A secondary-line token carries a second client id and number. Six dots means seven
            // dot-separated segments, and ParseUserId still returns the primary client id passed
            // first.
            var secondary = await service.GenerateSecondaryLineToken(client.Id, "512345678", SessionTokenType.IOs, client.Id + 1000, "598765432");
            Assert.Equal(6, secondary.Token.Count(c => c == '.'));
            Assert.True(service.IsValidFormat(secondary.Token));
            Assert.Equal(client.Id, service.ParseUserId(secondary.Token));

            var tokens = scope.ServiceProvider.GetRequiredService<Repositories.Repositories.Contracts.ISessionTokenRepository>();
            // Only two rows are expected for this client, from the Android token and the
            // secondary-line token; the guest token is not counted here. LogoutClient must then
            // delete every row for the client.
            Assert.Equal(2, (await tokens.GetAll()).Count(t => t.ClientId == client.Id));
            await service.LogoutClient(client.Id);
            Assert.DoesNotContain(await tokens.GetAll(), t => t.ClientId == client.Id);
        }

        [Fact]
        public async Task SecurityPinIsSetValidatedHintedAndLockedAfterTooManyTries()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetSecurityPINService();
            var client = await AddClient(scope.ServiceProvider);

            // The PIN is set, then validated with the same value, which must not throw. The hint
            // holds the PIN's last two digits, so "123456" gives "56".
            await service.SetPIN(new SecurityPINRequestModel { PIN = "123456" }, client.Id);
            await service.ValidatePIN(new SecurityPINRequestModel { PIN = "123456" }, client.Id, ServiceLanguage.English);
            Assert.Equal("56", (await service.GetLastTwoDigits(client.Id)).PINCodeHint);

            var wrong = new SecurityPINRequestModel { PIN = "000000" };
            // The lockout counter is per client. The first and second wrong tries report
            // InvalidPIN, and the third reports LockedOut instead.
            Assert.Equal(KSAExceptionCode.SecurityPIN.InvalidPIN, (await Assert.ThrowsAsync<KSAException>(() => service.ValidatePIN(wrong, client.Id, ServiceLanguage.English))).Code);
            Assert.Equal(KSAExceptionCode.SecurityPIN.InvalidPIN, (await Assert.ThrowsAsync<KSAException>(() => service.ValidatePIN(wrong, client.Id, ServiceLanguage.English))).Code);
            Assert.Equal(KSAExceptionCode.SecurityPIN.LockedOut, (await Assert.ThrowsAsync<KSAException>(() => service.ValidatePIN(wrong, client.Id, ServiceLanguage.English))).Code);
            // Once locked, even the correct PIN is refused with LockedOut, so the lock does not
            // depend on whether the PIN matches.
            Assert.Equal(KSAExceptionCode.SecurityPIN.LockedOut, (await Assert.ThrowsAsync<KSAException>(() => service.ValidatePIN(new SecurityPINRequestModel { PIN = "123456" }, client.Id, ServiceLanguage.English))).Code);
            // An id of -1 matches no client, so SetPIN fails with Client.NotFound before storing
            // anything.
            Assert.Equal(KSAExceptionCode.Client.NotFound, (await Assert.ThrowsAsync<KSAException>(() => service.SetPIN(new SecurityPINRequestModel { PIN = "123456" }, -1))).Code);
        }

        [Fact]
        public void PasswordsAndEncryptionRoundTrip()
        {
            using var scope = _fixture.Scope();
            var passwords = scope.ServiceProvider.GetPasswordService();
            var guid = Guid.NewGuid();
            // The hash is built from the password and a Guid. Validation fails if either the
            // password or the Guid differs from those used to hash, as the next three checks show.
            var hash = passwords.HashPassword("Secret123", guid);
            Assert.True(passwords.ValidatePassword("Secret123", guid, hash));
            Assert.False(passwords.ValidatePassword("Secret124", guid, hash));
            Assert.False(passwords.ValidatePassword("Secret123", Guid.NewGuid(), hash));

            var encryption = scope.ServiceProvider.GetEncryptionService();
            // Arabic text is used so the round trip covers characters outside ASCII, not only
            // plain Latin text.
            Assert.Equal("تجربة 42", encryption.Decrypt(encryption.Encrypt("تجربة 42")));
            // EncryptGCM returns the ciphertext, the IV and the authentication tag separately, and
            // DecryptGCM needs all three to get the JSON back.
            var (body, iv, tag) = encryption.EncryptGCM("{\"amount\":10}");
            Assert.Equal("{\"amount\":10}", encryption.DecryptGCM(body, iv, tag));
            var (arBody, arIv, arTag) = encryption.EncryptGCM("{\"name\":\"سارة\"}");
            Assert.Equal("{\"name\":\"سارة\"}", encryption.DecryptGCM(arBody, arIv, arTag));
            // Replacing the first two characters of the tag must make DecryptGCM throw rather than
            // return altered text, because GCM checks the tag before it releases plaintext.
            Assert.ThrowsAny<Exception>(() => encryption.DecryptGCM(body, iv, "00" + tag.Substring(2)));
        }

        [Fact]
        public async Task MailReachesTheSmtpServerAndContactUsReachesTheContactMailbox()
        {
            using var scope = _fixture.Scope();
            // A marker unique to this run goes into each subject, so ReceivedMail finds this
            // test's message among all mails the shared back end has stored.
            var marker = Guid.NewGuid().ToString("N");
            using var attachment = new System.Net.Mail.Attachment(new MemoryStream(Encoding.UTF8.GetBytes("report")), "report.txt");
            // The attachment's file name must show up in the delivered message, along with the
            // recipient.
            await scope.ServiceProvider.GetEmailService().SendHtmlViaSmtp("someone@example.com", "Html " + marker, "<b>" + marker + "</b>", attachment);
            var mail = BackEndFixture.ReceivedMail("Html " + marker);
            Assert.Contains("someone@example.com", mail);
            Assert.Contains("report.txt", mail);

            var contactUs = scope.ServiceProvider.GetRequiredService<Services.Services.Contracts.IContactUsService>();
            // The query starts with a script element. The mail that reaches the contact mailbox
            // must keep the text but drop the markup.
            await contactUs.SubmitRequest(new CreateContactUsRequest { GuestName = "Sara", EmailAddress = "sara@example.com", PhoneNumber = "512345678", Subject = "Contact " + marker, Query = "<script>x</script>Where is my SIM?" });
            var contact = BackEndFixture.ReceivedMail("Contact " + marker);
            Assert.Contains("contact@torrorex.local", contact);
            Assert.Contains("Where is my SIM?", contact);
            Assert.DoesNotContain("<script>", contact);
            // A request with every field left empty is refused with DataIntegrity, before any mail
            // is sent.
            Assert.Equal(KSAExceptionCode.General.DataIntegrity, (await Assert.ThrowsAsync<KSAException>(() => contactUs.SubmitRequest(new CreateContactUsRequest()))).Code);
        }

        [Fact]
        public async Task SmsReachesTheSmscAndIsRecorded()
        {
            using var scope = _fixture.Scope();
            var sms = scope.ServiceProvider.GetSmsService();
            // Builds a twelve-digit number: 96655 followed by seven random digits. The later check
            // that a local 0-prefixed number is refused shows that the service expects this full
            // international form.
            var number = "96655" + Random.Shared.Next(1000000, 9999999);
            await sms.Send(number, "Your code is 1234");
            // Each received message records the destination, the text and the system id it was
            // submitted under.
            Assert.Contains(SmscStandIn.Received, m => m.To == number && m.Text == "Your code is 1234" && m.SystemId == "torrorex");

            // A 100-character body sent through the request model arrives as two messages made
            // only of x. The earlier "Your code is 1234" message to the same number is not
            // counted, because it fails the all-x filter.
            var result = await sms.Send(new SendSMSRequestModel { LaunchContactNumber = number, SerialNumber = "S1", Message = new string('x', 100) });
            Assert.StartsWith("Message sent.", result);
            Assert.Equal(2, SmscStandIn.Received.Count(m => m.To == number && m.Text.All(c => c == 'x')));
            // IsPresent reports true once something has been sent to the number.
            Assert.True(await sms.IsPresent(number));
            // A number written as 0512345678 does not pass the format check. The request model
            // gets a fixed explanation string back instead of an exception.
            Assert.Equal("Destination number is of invalid format. Sms will not be sent.", await sms.Send(new SendSMSRequestModel { LaunchContactNumber = "0512345678", Message = "x" }));

            // A number starting 96654 is submitted under a different system id, so the choice of
            // outbound connection depends on the number's prefix.
            var mobily = "96654" + Random.Shared.Next(1000000, 9999999);
            await sms.Send(mobily, "via mobily");
            Assert.Contains(SmscStandIn.Received, m => m.To == mobily && m.SystemId == "torrorex-mobily");
        }

        [Fact]
        public async Task DisposableDomainsAreRecognised()
        {
            using var scope = _fixture.Scope();
            // The domain is stored in lower case but checked in upper case, so the match ignores
            // case. An unknown domain, or a null address, counts as not disposable.
            await scope.ServiceProvider.GetDisposableDomainRepository().Add(new DisposableDomain { Domain = "mailinator.test" });
            var service = scope.ServiceProvider.GetDisposableDomainService();
            Assert.True(await service.IsDisposableEmail("someone@MAILINATOR.test"));
            Assert.False(await service.IsDisposableEmail("someone@example.com"));
            Assert.False(await service.IsDisposableEmail(null));
        }

        [Fact]
        public async Task StoresAndStoreTypesAreManaged()
        {
            using var scope = _fixture.Scope();
            var types = scope.ServiceProvider.GetStoreTypeService();
            // Create then Update change both names. Get must return the updated English name, and
            // the totals must include at least this type, since other tests may add more.
            var type = await types.Create(new CreateStoreTypeRequest { EnglishName = "Kiosk", ArabicName = "كشك", Status = ActiveStatus.Active }, 1);
            type = await types.Update(new UpdateStoreTypeRequest { Id = type.Id, EnglishName = "Shop", ArabicName = "متجر", Status = ActiveStatus.Active }, 1);
            Assert.Equal("Shop", (await types.Get(type.Id)).EnglishName);
            Assert.True((await types.GetTotals(new StoreTypeParameters())).Count >= 1);

            var stores = scope.ServiceProvider.GetStoreService();
            // A random suffix keeps this city name out of other tests' stores, so the GetCities
            // checks only react to stores made here.
            var city = "City" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var request = new AddStoreRequest { StoreTypeId = type.Id, NameEN = "Main", NameAR = "رئيسي", Latitude = "24.7", Longitude = "46.6", CountryEN = "KSA", CountryAR = "السعودية", RegionEN = "Riyadh", RegionAR = "الرياض", CityEN = city, CityAR = "مدينة", AddressEN = "King Rd", AddressAR = "طريق", Status = ActiveStatus.Active };
            var store = await stores.AddStore(request, 1);
            Assert.Equal("Shop", store.StoreTypeEnglishName);
            Assert.Contains(city, (await stores.GetCities()).Items);
            // The mobile view, filtered by the unique city, must return exactly the one store
            // added above.
            var mobile = await stores.GetStoreMobileView(new MobileStoreParameters { City = city, PerPage = 10 }, ServiceLanguage.English);
            Assert.Equal("Main", Assert.Single(mobile.Items).Name);

            // 95 lies outside the −90 to 90 range of a latitude, so AddStore refuses the same
            // request with the coordinates error.
            request.Latitude = "95";
            Assert.Equal(KSAExceptionCode.GeneralStoreCoordinatesError, (await Assert.ThrowsAsync<KSAException>(() => stores.AddStore(request, 1))).Code);
            // Deleting the only store in a city removes that city from GetCities, so the city list
            // is built from existing stores.
            await stores.Delete(store.Id);
            Assert.DoesNotContain(city, (await stores.GetCities()).Items);
            Assert.Equal(KSAExceptionCode.Store.StoreTypeNotFound, (await Assert.ThrowsAsync<KSAException>(() => types.Delete(-1))).Code);

            // The import expects this exact header order. Index 9 is "English City" and index 15
            // is "Email", which is what the noEmail copy below changes.
            var header = new[] { "Id", "English Name", "Arabic Name", "Latitude", "Longitude", "English Country", "Arabic Country", "English Region", "Arabic Region", "English City", "Arabic City", "English Operating Time", "Arabic Operating Time", "Store Type Id", "Phone Number", "Email", "Status", "Pickup Location Code", "English Address", "Arabic Address" };
            var row = new[] { "0", "Kiosk", "كشك", "21.5", "39.2", "KSA", "السعودية", "Makkah", "مكة", city + "J", "جدة", "9-5", "9-5", "1", "512345678", "k@example.com", "Active", "P1", "Tahlia St", "شارع التحلية" };
            // The sheet is built by PromoCodesAndReferralsTests.Sheet from the header and one row.
            // The imported row uses city + "J", so its appearance in GetCities shows the import
            // stored it.
            await stores.ImportStores(PromoCodesAndReferralsTests.Sheet(header, row), "Clients", 1);
            Assert.Contains(city + "J", (await stores.GetCities()).Items);
            // A row without the optional Email cell is imported all the same.
            var noEmail = (string[])row.Clone();
            // The row is cloned so the original stays complete for the bad-header check at the
            // end.
            noEmail[9] = city + "K";
            noEmail[15] = null;
            await stores.ImportStores(PromoCodesAndReferralsTests.Sheet(header, noEmail), "Clients", 1);
            Assert.Contains(city + "K", (await stores.GetCities()).Items);
            // Renaming one header cell is enough to make the whole import fail with
            // WrongImportSheetHeader.
            header[1] = "Name";
            Assert.Equal(KSAExceptionCode.WrongImportSheetHeader, (await Assert.ThrowsAsync<KSAException>(() => stores.ImportStores(PromoCodesAndReferralsTests.Sheet(header, row), "Clients", 1))).Code);
        }

        [Fact]
        public async Task AppUpdateIsRequiredBelowTheMinimumVersion()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRequiredService<Services.Services.Contracts.IAppVersionService>();
            await service.AddOrReplaceRequiredAppVersion(new List<AppVersionModel> { new AppVersionModel { OperatingSystem = ClientOperatingSystem.IOS, MinimumRequiredVersion = "2.1.0" } });
            // Versions compare field by field, so 2.0.9 is below the minimum 2.1.0 and needs an
            // update. 2.1.0 itself is not below the minimum, so no update is required.
            Assert.True((await service.IsUpdateRequired(ClientOperatingSystem.IOS, new Version(2, 0, 9))).UpdateRequired);
            Assert.False((await service.IsUpdateRequired(ClientOperatingSystem.IOS, new Version(2, 1, 0))).UpdateRequired);
            Assert.Equal("2.1.0", Assert.Single((await service.GetAppVersions()).Items, v => v.OperatingSystem == ClientOperatingSystem.IOS).MinimumRequiredVersion);
            // A minimum version that cannot be parsed, such as "two", is refused with
            // Invalid_Value_Min_Required_Version.
            Assert.Equal(KSAExceptionCode.AppVersion.Invalid_Value_Min_Required_Version, (await Assert.ThrowsAsync<KSAException>(() => service.AddOrReplaceRequiredAppVersion(new List<AppVersionModel> { new AppVersionModel { MinimumRequiredVersion = "two" } }))).Code);
        }

        [Fact]
        public async Task AdministratorsAreAddedWithPermissionsAndResetTheirPassword()
        {
            using var scope = _fixture.Scope();
            var users = scope.ServiceProvider.GetUserService();
            var email = Guid.NewGuid().ToString("N").Substring(0, 8) + "@torrorex.local";
            // The email is given with a leading space. The repository lookup below uses the bare
            // address and still finds the user, so the address is trimmed before it is stored.
            var admin = await users.AddAdministrator(new AdministratorDetailView { Email = " " + email, PhoneNumber = "512345678", FirstName = "Noura", Permissions = new[] { AdminClaimType.ClientView, AdminClaimType.ClientWrite } }, 1);
            // Permissions are compared after sorting, so only the set of permissions matters, not
            // the order it comes back in.
            Assert.Equal(new[] { AdminClaimType.ClientView, AdminClaimType.ClientWrite }.OrderBy(p => p), admin.Permissions.OrderBy(p => p));

            // The reset token is read straight from the stored user, because AddAdministrator's
            // result does not expose it.
            var user = await scope.ServiceProvider.GetUserRepository().Get(email, true);
            Assert.True(await users.GetResetTokenStatus(new ResetTokenModel { ResetToken = user.PasswordResetToken }));
            await users.ResetPassword(new ResetPasswordModel { ResetToken = user.PasswordResetToken, Password = "Welcome123", RepeatPassword = "Welcome123" });
            // After a successful reset the same token reports false, so each reset token can be
            // used only once.
            Assert.False(await users.GetResetTokenStatus(new ResetTokenModel { ResetToken = user.PasswordResetToken }));
            await users.ChangePassword(new ChangePasswordDTO { OldPassword = "Welcome123", NewPassword = "Changed456", RepeatPassword = "Changed456" }, admin.Id);
            // After the change the old password no longer matches, so changing again with it fails
            // with InvalidPassword_10102.
            Assert.Equal(KSAExceptionCode.General.InvalidPassword_10102, (await Assert.ThrowsAsync<KSAException>(() => users.ChangePassword(new ChangePasswordDTO { OldPassword = "Welcome123", NewPassword = "Other7890", RepeatPassword = "Other7890" }, admin.Id))).Code);
            // As an API user, it signs in for a key that names it.
            user = await scope.ServiceProvider.GetUserRepository().Get(email, true);
            user.IsApiUser = true;
            await scope.ServiceProvider.GetUserRepository().Update(user);
            var key = await scope.ServiceProvider.GetAuthService().Login(new OpenLoginModel { Username = email, Password = "Changed456" });
            var tokens = scope.ServiceProvider.GetSessionTokenService();
            // The key from Login parses as an ApiKey token whose user id is the administrator's
            // id, not a client's.
            Assert.Equal((SessionTokenType.ApiKey, admin.Id), (tokens.ParseUserType(key.Token), tokens.ParseUserId(key.Token)));

            // Editing replaces the permission set as a whole. The new pair comes back regardless
            // of order, and the earlier client permissions are gone.
            var edited = await users.EditAdministratorDetails(admin.Id, new AdministratorDetailView { Id = admin.Id, Email = email, PhoneNumber = "512345678", Status = ActiveStatus.Active, Permissions = new[] { AdminClaimType.AdminWrite, AdminClaimType.AdminView } }, 2);
            Assert.Equal(new[] { AdminClaimType.AdminWrite, AdminClaimType.AdminView }.OrderBy(p => p), edited.Permissions.OrderBy(p => p));
            // Deactivated: the administrator's back-office sessions end.
            var session = await scope.ServiceProvider.GetSessionTokenService().GenerateAdminToken(admin.Id);
            await users.EditAdministratorDetails(admin.Id, new AdministratorDetailView { Id = admin.Id, Email = email, PhoneNumber = "512345678", Status = ActiveStatus.Inactive, Permissions = new[] { AdminClaimType.AdminWrite, AdminClaimType.AdminView } }, 2);
            // After the status becomes Inactive, the admin token made just before can no longer be
            // found by its id.
            Assert.Null(await scope.ServiceProvider.GetRequiredService<Repositories.Repositories.Contracts.ISessionTokenRepository>().Find(session.Id));
            // AdminWrite alone is refused as an invalid combination; earlier it was accepted
            // together with AdminView. An email already in use is refused with
            // EmailAlreadyExists_21002.
            Assert.Equal(KSAExceptionCode.User.InvalidPermissionCombination_21004, (await Assert.ThrowsAsync<KSAException>(() => users.AddAdministrator(new AdministratorDetailView { Email = "x" + email, PhoneNumber = "512345678", Permissions = new[] { AdminClaimType.AdminWrite } }, 1))).Code);
            Assert.Equal(KSAExceptionCode.User.EmailAlreadyExists_21002, (await Assert.ThrowsAsync<KSAException>(() => users.AddAdministrator(new AdministratorDetailView { Email = email, PhoneNumber = "512345678" }, 1))).Code);
        }

        [Fact]
        public async Task EarlyAccessCodesAreRequestedAndVerified()
        {
            using var scope = _fixture.Scope();
            var codes = scope.ServiceProvider.GetRequiredService<Services.Services.Contracts.IEarlyAccessCodeService>();
            var phone = "5" + Random.Shared.Next(10000000, 99999999);
            // The number is sent with a leading 0, but the SMS goes to 966 plus the nine digits.
            // The service therefore turns a local number into international form.
            await codes.RequestAccessCode(new MobileEarlyAccessCodeModel { PhoneNumber = "0" + phone }, ServiceLanguage.English);
            Assert.Contains(SmscStandIn.Received, m => m.To == "966" + phone && m.Text.StartsWith("You're on the list!"));
            // Asking again with the bare nine digits hits AlreadyRequested. Both spellings of the
            // number point to the same stored request.
            Assert.Equal(KSAExceptionCode.EarlyAccessCode.AlreadyRequested, (await Assert.ThrowsAsync<KSAException>(() => codes.RequestAccessCode(new MobileEarlyAccessCodeModel { PhoneNumber = phone }, ServiceLanguage.English))).Code);

            // Searching by the unique phone yields exactly one pending request, whose id is used
            // to give it a passcode, an expiry a day ahead and ACTIVE status.
            var pending = (await codes.GetAll(new EarlyAccessCodeParameters { Search = phone })).Items.Single();
            await codes.Update(new UpdateEarlyAccessCodeModel { Id = pending.Id, Passcode = "RB-42", ExpiryDate = DateTime.UtcNow.AddDays(1), Status = EarlyAccessCodeStatus.ACTIVE });
            // A wrong passcode returns INVALID as a status rather than throwing. The right one
            // returns VALID and marks the code as used.
            Assert.Equal(PasscodeVerificationStatus.INVALID, (await codes.VerifyAccessCode(new MobilePasscodeModel { PhoneNumber = phone, Passcode = "RB-41" })).VerificationStatus);
            Assert.Equal(PasscodeVerificationStatus.VALID, (await codes.VerifyAccessCode(new MobilePasscodeModel { PhoneNumber = phone, Passcode = "RB-42" })).VerificationStatus);
            Assert.True((await codes.Get(pending.Id)).WasUsed);

            // Once a client exists with the number, verification fails with ClientAlreadyExits,
            // even for the passcode that was valid before.
            await scope.ServiceProvider.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), PhoneNumber = phone });
            Assert.Equal(KSAExceptionCode.Client.ClientAlreadyExits, (await Assert.ThrowsAsync<KSAException>(() => codes.VerifyAccessCode(new MobilePasscodeModel { PhoneNumber = phone, Passcode = "RB-42" }))).Code);

            var imported = "5" + Random.Shared.Next(10000000, 99999999);
            // The import sheet stores the number with 966, yet verification with the bare nine
            // digits succeeds. Lookups therefore compare numbers in one normalised form.
            await codes.ImportStores(PromoCodesAndReferralsTests.Sheet(new[] { "Id", "Passcode", "PhoneNumber", "ExpiryDate", "Status", "RequestedDate", "WasUsed" }, new[] { "0", "RB-7", "966" + imported, "2030-01-01", "ACTIVE", "2026-01-01", "false" }));
            Assert.Equal(PasscodeVerificationStatus.VALID, (await codes.VerifyAccessCode(new MobilePasscodeModel { PhoneNumber = imported, Passcode = "RB-7" })).VerificationStatus);
        }

        [Fact]
        public async Task AccountEmailsReachTheClient()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            // The client exists only in memory, never saved. Its random address makes the
            // mail-directory filter below count just the four mails sent here.
            var client = new Client { FirstName = "Omar", Email = Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com" };
            await services.GetChangePasswordEmailStrategy().Send(ServiceLanguage.English, new ChangePasswordEmailData { Client = client });
            await services.GetForgotPasswordEmailStrategy().Send(ServiceLanguage.English, new ForgotPasswordEmailData { Client = client, OTPCode = "4821" });
            await services.GetEmailVerifictionStrategy().Send(ServiceLanguage.English, new EmailVerificationData { Client = client, OTPCode = "7315" });
            await services.GetFailedLoginAttemptEmailData().Send(ServiceLanguage.English, new FailedLoginAttemptEmailData { Client = client });

            // The verification mail's body contains the OTP sentence. ReceivedMail finds it by
            // that text and not by subject.
            Assert.NotNull(BackEndFixture.ReceivedMail("verification code is 7315"));
            // Reads every stored mail file as text and keeps those addressed to this client: one
            // per strategy, four in all.
            var mails = Directory.GetFiles(BackEndFixture.MailDir).Select(File.ReadAllText).Where(m => m.Contains(client.Email)).ToList();
            Assert.Equal(4, mails.Count);
            Assert.Contains(mails, m => m.Contains("4821"));
            Assert.Contains(mails, m => m.Contains("7315"));
            Assert.Contains(mails, m => m.Contains("Failed login attempt"));
        }

        [Fact]
        public async Task ConfirmationCodesAreSentByMailAndSmsAndExpireAfterWrongTries()
        {
            using var scope = _fixture.Scope();
            var otp = scope.ServiceProvider.GetOTPCodeService();
            var email = Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";
            await scope.ServiceProvider.GetRequiredService<Services.Services.Contracts.IEmailVerficationService>().SendConfirmationOTP(new Entities.API.Models.Auth.Mobile.EmailVerify { Email = email }, ServiceLanguage.English);
            // The four-digit code is taken out of the mailed sentence and validated at once. The
            // send must come before the read, or the regex finds no match.
            var mailed = System.Text.RegularExpressions.Regex.Match(BackEndFixture.ReceivedMail(email), @"verification code is (\d{4})").Groups[1].Value;
            await otp.ValidateConfirmationCode(email, mailed, OTPType.Email);

            // 55 followed by seven digits gives a nine-digit local number. It is sent as +966 plus
            // that number, and the SMS then arrives at 966 plus it.
            var phone = "55" + Random.Shared.Next(1000000, 9999999);
            await otp.SendPhoneConfirmationCode(new Entities.API.Models.Auth.Mobile.PhoneNumberMobile { PhoneNumber = "+966" + phone, ActionType = ActionType.ForgotPassword }, ServiceLanguage.English);
            // The texts to this number are joined before matching, so a code split across two
            // parts of a long message is still found.
            var sms = string.Concat(SmscStandIn.Received.Where(m => m.To == "966" + phone).Select(m => m.Text));
            var code = System.Text.RegularExpressions.Regex.Match(sms, @"Please use (\d{4}) to verify").Groups[1].Value;
            // Picks a code that cannot equal the real one. If the real code is "0000" the wrong
            // one is "1111", and otherwise it is "0000".
            var wrong = code == "0000" ? "1111" : "0000";
            Assert.Equal(KSAExceptionCode.OTP.OtpConfirmationCodeInvalid, (await Assert.ThrowsAsync<KSAException>(() => otp.ValidateConfirmationCode(phone, wrong, OTPType.SMS))).Code);
            // The second wrong try uses the 0-prefixed form and still counts against the same
            // record, since it again reports Invalid and not RecordNotExist.
            Assert.Equal(KSAExceptionCode.OTP.OtpConfirmationCodeInvalid, (await Assert.ThrowsAsync<KSAException>(() => otp.ValidateConfirmationCode("0" + phone, wrong, OTPType.SMS))).Code);
            // The third wrong try ends the code with OtpExpired. From then on even the real code
            // is refused as expired.
            Assert.Equal(KSAExceptionCode.OTP.OtpExpired, (await Assert.ThrowsAsync<KSAException>(() => otp.ValidateConfirmationCode(phone, wrong, OTPType.SMS))).Code);
            Assert.Equal(KSAExceptionCode.OTP.OtpExpired, (await Assert.ThrowsAsync<KSAException>(() => otp.ValidateConfirmationCode(phone, code, OTPType.SMS))).Code);
            // A number that was never sent a code has no record, which gives OtpRecordNotExist.
            Assert.Equal(KSAExceptionCode.OTP.OtpRecordNotExist, (await Assert.ThrowsAsync<KSAException>(() => otp.ValidateConfirmationCode("551234567", code, OTPType.SMS))).Code);
            // "12345" fails the mobile-number check before any code is made or sent.
            Assert.Equal(KSAExceptionCode.Client.InvalidMobileNumber, (await Assert.ThrowsAsync<KSAException>(() => otp.SendPhoneConfirmationCode(new Entities.API.Models.Auth.Mobile.PhoneNumberMobile { PhoneNumber = "12345", ActionType = ActionType.Login }, ServiceLanguage.English))).Code);

            // Registering with no plan chosen gets the plain code message.
            var registering = "55" + Random.Shared.Next(1000000, 9999999);
            await otp.SendPhoneConfirmationCode(new Entities.API.Models.Auth.Mobile.PhoneNumberMobile { PhoneNumber = "+966" + registering, ActionType = ActionType.Register }, ServiceLanguage.English);
            // The Register wording starts with the code, unlike the Login and ForgotPassword
            // wordings, which embed it mid-sentence.
            Assert.Matches(@"^\d{4} is your confirmation code for Skyline Connect app\.", string.Concat(SmscStandIn.Received.Where(m => m.To == "966" + registering).Select(m => m.Text)));
        }
    

        [Fact]
        public async Task VisitorSignsUpSignsInWithPasswordAndIsWarnedAfterThreeWrongTries()
        {
            using var scope = _fixture.Scope();
            var auth = scope.ServiceProvider.GetAuthService();
            var email = Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";
            // The email has spaces on both sides, and the assertion below expects the trimmed
            // address on the new client.
            var registration = new Entities.API.Models.Auth.Mobile.RegistrationMobile { PhoneNumber = "5" + Random.Shared.Next(10000000, 99999999), Email = " " + email + " ", Password = "Secret#123", NationalityId = "2" + Random.Shared.Next(100000000, 999999999), NationalityType = (int)NationalityType.Visitor, PaymentType = PaymentType.Value };
            // Without a nationality, the client takes the default one the database ships with.
            var client = await auth.SignUp(registration, ServiceLanguage.English, ActionType.New);
            // The client's nationality id is resolved through the nationality repository, and its
            // SematiNationalityId must be 113.
            Assert.Equal((email, 113), (client.Email, (await scope.ServiceProvider.GetNationalityRepository().Find(client.Nationality)).SematiNationalityId));

            // Login accepts the email as the login name with the password given at sign-up, and
            // returns a token for the new client.
            var token = await auth.Login(new LoginMobileWithPassword { Login = email, Password = "Secret#123" }, SessionTokenType.Android, ServiceLanguage.English);
            Assert.Equal(client.Id, token.ClientId);
            // Each of three wrong passwords fails with General10102. After the third, the client's
            // FailedAttempt reads 3 and a failed-login mail has reached the client's address.
            for (var i = 0; i < 3; i++)
            {
                Assert.Equal(KSAExceptionCode.General10102, (await Assert.ThrowsAsync<KSAException>(() => auth.Login(new LoginMobileWithPassword { Login = email, Password = "wrong" }, SessionTokenType.Android, ServiceLanguage.English))).Code);
            }
            Assert.Equal(3, (await scope.ServiceProvider.GetClientRepository().Find(client.Id)).FailedAttempt);
            Assert.Contains("Failed login attempt", BackEndFixture.ReceivedMail(email));

            // The same registration object is reused for the error paths. An invalid email gives
            // Email470001, and once the email is restored an invalid phone gives
            // InvalidMobileNumber.
            registration.Email = "not-an-email";
            Assert.Equal(KSAExceptionCode.Email470001, (await Assert.ThrowsAsync<KSAException>(() => auth.SignUp(registration, ServiceLanguage.English, ActionType.New))).Code);
            registration.Email = email;
            registration.PhoneNumber = "12345";
            Assert.Equal(KSAExceptionCode.Client.InvalidMobileNumber, (await Assert.ThrowsAsync<KSAException>(() => auth.SignUp(registration, ServiceLanguage.English, ActionType.New))).Code);
        }

        [Fact]
        public async Task QuickLoginWithTheSmsCodeBringsInTheBssCustomerOnce()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var number = "55" + Random.Shared.Next(1000000, 9999999);
            // Seeds a customer and a subscriber on this number with a primary offering. QuickLogin
            // reads them to create the client, whose first name must then be Lama.
            var customer = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = "Lama", LastName = "Saleh", Nationality = "106", IdType = "1", IdNum = Guid.NewGuid().ToString("N") });
            HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = number, CustId = customer.CustId, ICCID = "8996601" + number, PrimaryOfferingId = "7001" }).Offerings.Add(new HuaweiOffering { OfferingId = "7001", Primary = true });
            // Adds a nationality with SematiNationalityId 106, the same value as the seeded
            // customer's Nationality field.
            await services.GetNationalityRepository().Add(new Nationality { NameEN = "Jordanian", SematiNationalityId = 106 });

            await services.GetOTPCodeService().SendPhoneConfirmationCode(new Entities.API.Models.Auth.Mobile.PhoneNumberMobile { PhoneNumber = "966" + number, ActionType = ActionType.Login }, ServiceLanguage.English);
            var sms = string.Concat(SmscStandIn.Received.Where(m => m.To == "966" + number).Select(m => m.Text));
            // The Login wording is "Please use N to log in". The regex takes the four digits from
            // the joined SMS text.
            var code = System.Text.RegularExpressions.Regex.Match(sms, @"Please use (\d{4}) to log in").Groups[1].Value;
            var auth = services.GetAuthService();
            var login = new Entities.API.Models.Auth.Mobile.LoginMobile { PhoneNumber = "966" + number, Code = code };
            var token = await auth.QuickLogin(login, SessionTokenType.Android);

            // The client line is looked up by the bare number, though login used the 966 form. Its
            // client id must match the token's.
            var line = await services.GetClientMsisdnRepository().GetByBrireroNumber(number);
            Assert.Equal(line.ClientId, token.ClientId);
            Assert.Equal("Lama", (await services.GetClientRepository().Find(line.ClientId)).FirstName);
            // A second QuickLogin with the same number and code returns the same client id, so the
            // existing client is reused rather than created again.
            Assert.Equal(line.ClientId, (await auth.QuickLogin(login, SessionTokenType.Android)).ClientId);
            // Picks a wrong code the same way as above, so it never equals the real one, and
            // QuickLogin rejects it as invalid.
            login.Code = code == "0000" ? "1111" : "0000";
            Assert.Equal(KSAExceptionCode.OTP.OtpConfirmationCodeInvalid, (await Assert.ThrowsAsync<KSAException>(() => auth.QuickLogin(login, SessionTokenType.Android))).Code);
        }

        [Fact]
        public async Task LineSwitchMovesTheSessionToASecondaryLineAndBack()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var msisdns = services.GetClientMsisdnRepository();
            // Each line gets its own client and number. The SecondaryLine row then links the
            // secondary client and line to the primary one.
            var primary = await msisdns.Add(new ClientMsisdn { ClientId = (await AddClient(services)).Id, PhoneNumber = "5" + Random.Shared.Next(10000000, 99999999) });
            var secondary = await msisdns.Add(new ClientMsisdn { ClientId = (await AddClient(services)).Id, PhoneNumber = "5" + Random.Shared.Next(10000000, 99999999) });
            await services.GetSecondaryLineRepository().Add(new SecondaryLine { PrimaryClientId = primary.ClientId, PrimaryClientMsisdnId = primary.Id, SecondaryClientId = secondary.ClientId, SecondaryClientMsisdnId = secondary.Id, SecondaryMSISDN = secondary.PhoneNumber });
            var auth = services.GetAuthService();
            var tokens = services.GetSessionTokenService();

            // Switching from the primary client to the secondary number yields a token for the
            // secondary client. PrimaryClientId remembers where the session came from.
            var onSecondary = await auth.SwitchLine(new SwitchLineRequest { MSISDN = secondary.PhoneNumber }, primary.ClientId, SessionTokenType.Android);
            Assert.Equal(secondary.ClientId, tokens.ParseUserId(onSecondary.Token));
            Assert.Equal(primary.ClientId, onSecondary.PrimaryClientId);

            // Switching back passes the primary client id as the last argument. The token is the
            // primary's again and PrimaryClientId is null.
            var back = await auth.SwitchLine(new SwitchLineRequest { MSISDN = primary.PhoneNumber }, secondary.ClientId, SessionTokenType.Android, primary.ClientId);
            Assert.Equal(primary.ClientId, tokens.ParseUserId(back.Token));
            Assert.Null(back.PrimaryClientId);
            // The same switch back without the primary client id fails with SecondaryLine590007.
            Assert.Equal(KSAExceptionCode.SecondaryLine590007, (await Assert.ThrowsAsync<KSAException>(() => auth.SwitchLine(new SwitchLineRequest { MSISDN = primary.PhoneNumber }, secondary.ClientId, SessionTokenType.Android))).Code);
        }

        [Fact]
        public async Task GameSessionTokenIsOnePerClientAndDroppedWithItsGame()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            // The benefit points at the game configuration. GenerateGameSessionToken starts from
            // the benefit id and records the game's id on the token.
            var game = await services.GetBenefitGameRepository().Add(new GameConfiguration { Name = "Wheel", Configuration = "{}", AddedDate = DateTime.UtcNow });
            var benefit = await services.GetBenefitRepository().Add(new Benefit { NameEN = "Spin", Type = BenefitType.IN_APP_Games, StartDate = DateTime.UtcNow, GameConfigurationId = game.Id });
            var client = await AddClient(services);
            var auth = services.GetAuthService();
            var tokens = services.GetRequiredService<Repositories.Repositories.Contracts.ISessionTokenRepository>();

            // Calling twice leaves a single stored token for the client, equal to the second
            // result, so each new game token replaces the previous one.
            await auth.GenerateGameSessionToken(new GenerateGameSessionTokenRequest { BenefitId = benefit.Id }, client.Id);
            var token = await auth.GenerateGameSessionToken(new GenerateGameSessionTokenRequest { BenefitId = benefit.Id }, client.Id);
            var kept = Assert.Single(await tokens.GetAll(), t => t.ClientId == client.Id);
            Assert.Equal(token.Token, kept.Token);
            Assert.Equal((SessionTokenType.GameSession, game.Id), (kept.TokenType, kept.GameConfigurationId));

            // DeleteGameToken takes the client and game ids and removes the client's game token. A
            // benefit id of -1 matches nothing and fails with GameIsNotFound.
            await auth.DeleteGameToken(client.Id, game.Id);
            Assert.DoesNotContain(await tokens.GetAll(), t => t.ClientId == client.Id);
            Assert.Equal(KSAExceptionCode.WORBGames.GameIsNotFound, (await Assert.ThrowsAsync<KSAException>(() => auth.GenerateGameSessionToken(new GenerateGameSessionTokenRequest { BenefitId = -1 }, client.Id))).Code);
        }
    }
}
