/*
 * Authenticates admin users, API users and mobile clients, and registers new mobile clients.
 * Client password login looks the client up by email and then by phone, counts failed attempts
 * and, at the limit, blocks further tries and sends an SMS and a queued email. QuickLogin checks
 * an OTP and finds the client by number, creating one from external subscriber data when none
 * exists. After a mobile login, CheckNewUser and CheckUserSimType fill in missing IsNewUser,
 * SubscriptionDate and SimType values, and GetDefaultLine decides whether the token is issued for
 * a default secondary line or for the client's own line. Registration checks run through
 * ValidateRegistration and SignUp, which run the phone, email and disposable-domain checks
 * concurrently, and primary plans are cached in the shared IMemoryCache under one key.
 */
using Hangfire;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using TorroRex.Common;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.Auth;
using TorroRex.Entities.API.Models.Auth.Mobile;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.GamingModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.SematiModels.CheckEligibilityService;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.SubscriberServices;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Services.Contracts.Semati;
using TorroRex.Services.Strategies.Email;
using TorroRex.Entities.API.Models.ClientModels.Mobile;
using TorroRex.Entities.API.Models.EsimInformation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Auth.Open;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Besides the fields below, it uses _appSettings, _cache and _logger, which are inherited from
    /// BaseService because this class does not declare them.
    /// </summary>
    public class AuthService : BaseService, IAuthService
    {
        private readonly IUserRepository _userRepository;
        private readonly ISessionTokenService _sessionTokenService;
        private readonly IOTPCodeService _confirmationCodeService;
        private readonly IClientRepository _clientRepository;
        private readonly IPasswordService _passwordService;
        private readonly IEligibilityService _eligibilityService;
        private readonly ICustomerHuaweiService _customerHuaweiService;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly ISmsService _smsService;
        private readonly IEmailSendingStrategy<FailedLoginAttemptEmailData> _emailSendingStrategy;
        private readonly INationalityRepository _nationalityRepository;
        private readonly IBenefitGameService _benefitGameService;
        private readonly IOfferingHuaweiService _offeringService;
        private readonly IAdjustService _adjustService;
        private readonly IMailChimpService _mailChimpService;
        private readonly INationalityService _nationalityService;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly ISubscriberHuaweiService _subscriberHuaweiService;
        private readonly IEsimInformationService _esimInformationService;
        private readonly ISecondaryLineRepository _secondaryLineRepository;
        private readonly IBlacklistedNationalIDRepository _blacklistedNationalIDRepository;
        private readonly IMobileVerificationService _mobileVerificationService;
        private readonly IDisposableDomainService _disposableDomainService;
        /// <summary>
        /// The single IMemoryCache key under which GetCachedPrimaryPlans stores the full primary
        /// plan list. Any code that uses the same key on the same cache shares that entry.
        /// </summary>
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";

        /// <summary>
        /// Every dependency is resolved once, through the service provider's extension getters, and
        /// then held for the life of this instance.
        /// </summary>
        public AuthService(IServiceProvider services, IMemoryCache memoryCache) : base(services, memoryCache)
        {
            _userRepository = services.GetUserRepository();
            _sessionTokenService = services.GetSessionTokenService();
            _confirmationCodeService = services.GetOTPCodeService();
            _clientRepository = services.GetClientRepository();
            _passwordService = services.GetPasswordService();
            _eligibilityService = services.GetEligibilitySematiService();
            _customerHuaweiService = services.GetCustomerHuaweiService();
            _clientMsisdnRepository = services.GetClientMsisdnRepository();
            _smsService = services.GetSmsService();
            _emailSendingStrategy = services.GetFailedLoginAttemptEmailData();
            _nationalityRepository = services.GetNationalityRepository();
            _benefitGameService = services.GetBenefitGameService();
            _offeringService = services.GetOfferingHuaweiService();
            _mailChimpService = services.GetMailChimpService();
            _nationalityService = services.GetNationalityService();
            _adjustService = services.GetAdjustService();
            _primaryPlanRepository = services.GetPrimaryPlanRepository();
            _subscriberHuaweiService = services.GetSubscriberHuaweiService();
            _esimInformationService = services.GetEsimInformationService();
            _secondaryLineRepository = services.GetSecondaryLineRepository();
            _blacklistedNationalIDRepository = services.GetBlacklistedNationalIDRepository();
            _mobileVerificationService = services.GetMobileVerificationService();
            _disposableDomainService = services.GetDisposableDomainService();
        }

        /// <summary>
        /// Admin login. It looks the user up by email, and a missing user and a wrong password both
        /// end in the same General10102 error, so the caller cannot tell which check failed. The
        /// returned TokenModel wraps the admin token and also carries the user's Id.
        /// </summary>
        public async Task<TokenModel> Login(LoginModel login, SessionTokenType sessionTokenType)
        {
            login.CleanUpInputs();

            var user = await _userRepository.Get(login.Email, true);

            if (user == null || !_passwordService.ValidatePassword(login.Password, user.Guid, user.Password))
            {
                throw new KSAException(KSAExceptionCode.General10102);
            }

            return new TokenModel(await _sessionTokenService.GenerateAdminToken(user.Id))
            {
                Id = user.Id
            };
        }

        /// <summary>
        /// Client password login. The login string is first tried as an email and then as a phone
        /// number normalised by ToSaudiNationalNumber. The lockout check runs before the password
        /// check, and a failed attempt is saved before the generic error is thrown.
        /// </summary>
        public async Task<SessionToken> Login(LoginMobileWithPassword login, SessionTokenType sessionTokenType, ServiceLanguage language)
        {
            login.CleanUpInputs();

            var client = await _clientRepository.GetByEmail(login.Login, true);

            if (client == null)
            {
                client = await _clientRepository.GetByPhoneNumber(login.Login.ToSaudiNationalNumber());
            }

            if (client == null)
            {
                throw new KSAException(KSAExceptionCode.General10102, LogLevel.Information);
            }

            // Once FailedAttempt reaches the ExceedLimit value, every later attempt stops here
            // before the password is checked, even a correct one. The reset further down is never
            // reached while the account is in this state.
            if (client.FailedAttempt >= (int)ExceedLimit.UserFailedLoginAttempt)
            {
                throw new KSAException(KSAExceptionCode.General10102, LogLevel.Information);
            }

            if (!_passwordService.ValidatePassword(login.Password, client.Guid, client.Password))
            {
                client.FailedAttempt += 1;

                await _clientRepository.Update(client);

                // failed attempts limit reached - send email
                if (client.FailedAttempt == (int)ExceedLimit.UserFailedLoginAttempt)
                {
                    var phone = client.PhoneNumber.ToSaudiNationalNumber();

                    // English text is used only for ServiceLanguage.en; every other language value
                    // gets the second message.
                    var smsContent = language == ServiceLanguage.en ? $"3 failed login attempts using your email address {client.Email} have been detected. As such, you will be temporarily blocked and unable to access your account. If you've forgotten your password, please request a new one." : $"لقد قمت بثلاث محاولات فاشلة لتسجيل الدخول باستخدام عنوان البريد الإلكتروني {client.Email}، وسيتم حظرك مؤقتا.";

                    // The SMS depends on the SMSSendingEnable setting, but the email below is
                    // queued either way.
                    if (_appSettings.General.SMSSendingEnable)
                    {
                        await _smsService.Send(phone, smsContent);
                    }

                    // The email is queued as a Hangfire background job, so this request does not
                    // wait for it, and an email failure does not change the error thrown below.
                    BackgroundJob.Enqueue(() => _emailSendingStrategy.Send(language, new FailedLoginAttemptEmailData
                    {
                        Client = client
                    }));
                }

                throw new KSAException(KSAExceptionCode.General10102, LogLevel.Information);
            }

            // The counter is only written back when it is non-zero, which avoids an update on most
            // successful logins.
            if (client.FailedAttempt > 0)
            {
                client.FailedAttempt = 0;

                await _clientRepository.Update(client);
            }

            // This condition works out to "not a guest, or a guest with a phone number". Only
            // guest clients without a phone skip the two lookups, which both need a number.
            if (!client.IsGuestClient() || (client.IsGuestClient() && !string.IsNullOrEmpty(client.PhoneNumber)))
            {
                await CheckNewUser(client, client.PhoneNumber.RemoveCountryCode());

                await CheckUserSimType(client.Id, client.PhoneNumber.RemoveCountryCode());
            }

            // When the client owns a default secondary line, the token is issued for that line's
            // client and MSISDN and also records the primary client's id and phone. Otherwise it
            // is a plain token for the client.
            var secondaryLine = await GetDefaultLine(client.Id);

            return secondaryLine != null ? await _sessionTokenService.GenerateSecondaryLineToken(secondaryLine.SecondaryClientId, secondaryLine.SecondaryMSISDN.RemoveCountryCode(), sessionTokenType, client.Id, client.PhoneNumber) : await _sessionTokenService.GenerateToken(client.Id, client.PhoneNumber, sessionTokenType);
        }

        /// <summary>
        /// Switches the session to another number. GetLineRelationship chooses the case. None means
        /// the caller owns the target as a secondary line and is on their own line. Secondary means
        /// the session is already a secondary-line session and the target is another secondary line
        /// of the same primary client. Primary means returning to the primary client's own number.
        /// Unknown is rejected.
        /// </summary>
        public async Task<SessionToken> SwitchLine(SwitchLineRequest request, int clientId, SessionTokenType sessionTokenType, int? primaryClientId = null)
        {
            request.CleanUpInputs();

            CurrentLineRelationship lineRelationship = await GetLineRelationship(clientId, request.MSISDN, primaryClientId);

            if (lineRelationship == CurrentLineRelationship.None)
            {
                // The caller's own MSISDN record supplies the primary phone stored in the token,
                // and the target record, found by number, supplies the secondary client id.
                var clientMSISDN = await _clientMsisdnRepository.Get(clientId);
                var targetClientMSISDN = await _clientMsisdnRepository.GetByBrireroNumber(request.MSISDN);
                return await _sessionTokenService.GenerateSecondaryLineToken(targetClientMSISDN.ClientId, request.MSISDN, sessionTokenType, clientId, clientMSISDN.PhoneNumber);
            }

            else if (lineRelationship == CurrentLineRelationship.Secondary)
            {
                // The primary client id comes from the current token, so the new secondary-line
                // token stays tied to the same primary client and not to the secondary client now
                // in session.
                var clientMSISDN = await _clientMsisdnRepository.Get(primaryClientId.Value);
                var targetClientMSISDN = await _clientMsisdnRepository.GetByBrireroNumber(request.MSISDN);
                return await _sessionTokenService.GenerateSecondaryLineToken(targetClientMSISDN.ClientId, request.MSISDN, sessionTokenType, primaryClientId.Value, clientMSISDN.PhoneNumber);
            }

            else if (lineRelationship == CurrentLineRelationship.Primary)
            {
                // GetLineRelationship only returns Primary when primaryClientId was passed, so
                // .Value has a value here.
                return await _sessionTokenService.GenerateToken(primaryClientId.Value, request.MSISDN, sessionTokenType);
            }

            else
            {
                throw new KSAException(KSAExceptionCode.SecondaryLine590007);
            }
        }

        /// <summary>
        /// The checks run in a fixed order. The first two need a primary id from the token and the
        /// last needs none. Example: with a primary id of 5 whose stored number is 966512345678 and
        /// an msisdn of 512345678, the substring test matches and the result is Primary. If nothing
        /// matches, the result is Unknown.
        /// </summary>
        private async Task<CurrentLineRelationship> GetLineRelationship(int currentClientId, string msisdn, int? primaryClientIdFromToken = null)
        {
            if (primaryClientIdFromToken != null)
            {
                ClientMsisdn primaryLine = await _clientMsisdnRepository.Get(primaryClientIdFromToken.Value);

                // A primary id in the token with no MSISDN record is an error and not just a
                // failed match.
                if (primaryLine == null) { throw new KSAException(KSAExceptionCode.Client20009); }

                // Contains is a substring test, so a stored number with a country code still
                // matches a bare msisdn.
                if (primaryLine != null && primaryLine.PhoneNumber.Contains(msisdn)) { return CurrentLineRelationship.Primary; }
            }

            if (primaryClientIdFromToken != null)
            {
                // Unlike the primary check, this one compares for exact equality after stripping
                // the country code from each stored secondary MSISDN.
                IEnumerable<SecondaryLine> relatedPrimarySecondaryLines = await _secondaryLineRepository.GetByPrimaryClient(primaryClientIdFromToken.Value);

                if (relatedPrimarySecondaryLines != null && relatedPrimarySecondaryLines.Any() && relatedPrimarySecondaryLines.Any(x => x.SecondaryMSISDN.RemoveCountryCode() == msisdn)) { return CurrentLineRelationship.Secondary; }
            }

            // This is reached when there is no primary id in the token, or when one was given but
            // neither check above matched. The None result needs both that the caller is listed as
            // a primary client of this MSISDN and that no primary id came from the token.
            IEnumerable<SecondaryLine> availableLines = await _secondaryLineRepository.GetBySecondaryMSISDN(msisdn.RemoveCountryCode());

            if (availableLines != null && availableLines.Any())
            {
                if (availableLines.Select(x => x.PrimaryClientId).Contains(currentClientId) && primaryClientIdFromToken == null) { return CurrentLineRelationship.None; }
            }

            return CurrentLineRelationship.Unknown;
        }

        /// <summary>
        /// OTP login. The code is checked before any client lookup, and its result is not read
        /// here. This path has no failed-attempt counting, no new-user or SIM checks and no
        /// default-line selection.
        /// </summary>
        public async Task<SessionToken> Login(LoginMobile login, SessionTokenType sessionTokenType, ServiceLanguage language)
        {
            login.CleanUpInputs();

            await _confirmationCodeService.ValidateConfirmationCode(login.PhoneNumber, login.Code, OTPType.Login);

            var client = await _clientRepository.GetByPhoneNumber(login.PhoneNumber);

            if (client == null)
            {
                throw new KSAException(KSAExceptionCode.General10102);
            }

            return await _sessionTokenService.GenerateToken(client.Id, login.PhoneNumber, sessionTokenType);
        }

        /// <summary>
        /// A visitor is a client whose NationalityType is set and is neither Citizen nor Resident,
        /// so a null NationalityType counts as a non-visitor. A non-visitor without a phone number
        /// gets no further checks after ValidateMobileUserInputs.
        /// </summary>
        public async Task ValidateRegistration(RegistrationMobile registration, ActionType action, SessionTokenType sessionTokenType)
        {
            registration.CleanUpInputs();

            RegistrationMobile.ValidateMobileUserInputs(registration);

            bool isVisitor = registration.NationalityType.HasValue && registration.NationalityType != (int)NationalityType.Citizen && registration.NationalityType != (int)NationalityType.Resident;

            if (!isVisitor && !string.IsNullOrEmpty(registration.PhoneNumber))
            {
                // Mobile ownership validation is skipped in preproduction or when the activation
                // maintenance flag is set. The credential checks still run.
                bool skipMobileValidation = _appSettings.General.IsPreproduction() || _appSettings.General.EnableMaintenaceModeForActivation;

                if (!skipMobileValidation)
                {
                    await _mobileVerificationService.MobileValidity(registration.PhoneNumber, registration.NationalityId);
                }

                await ValidateCredentials(registration.PhoneNumber, registration.Email, action);
            }
            else if (isVisitor)
            {
                await ValidateVisitorCredentials(registration.PhoneNumber, registration.Email, action);
            }
        }

        /// <summary>
        /// Registration runs in this order: input validation, the blacklist check, the OTP and
        /// credential checks in parallel, the NationalityId requirement, the default nationality,
        /// the eligibility check, password hashing, saving the client, and then the Adjust and
        /// MailChimp calls.
        /// </summary>
        public async Task<Client> SignUp(RegistrationMobile registration, ServiceLanguage language, ActionType action)
        {
            registration.CleanUpInputs();

            RegistrationMobile.ValidateMobileUserInputs(registration);

            if (await _blacklistedNationalIDRepository.IsBlackListed(registration.NationalityId))
            {
                throw new KSAException(KSAExceptionCode.BlacklistedNationalID550002);
            }

            bool isVisitor = registration.NationalityType.HasValue && registration.NationalityType != (int)NationalityType.Citizen && registration.NationalityType != (int)NationalityType.Resident;

            // Visitors get neither an OTP check nor credential checks here. Each of their two
            // tasks is a one-second Task.Delay, so the WhenAll below waits about one second.
            Task validateActivationCodeTask = isVisitor ?
                Task.Delay(1000) :
                _confirmationCodeService.ValidateConfirmationCode(registration.PhoneNumber, registration.OtpCode, OTPType.Login);

            Task validateCredentialsTask = isVisitor ?
                Task.Delay(1000) :
                ValidateCredentials(registration.PhoneNumber, registration.Email, action);

            // Both checks run concurrently. If either throws, await rethrows the first stored
            // exception once both tasks have finished.
            await Task.WhenAll(validateActivationCodeTask, validateCredentialsTask);

            // An empty NationalityId only stops sign-up with Client20022 after the OTP and
            // credential checks have already run.
            if (string.IsNullOrEmpty(registration.NationalityId))
            {
                throw new KSAException(KSAExceptionCode.Client20022);
            }

            // A Nationality of 0 is replaced with the default nationality's Id before the
            // eligibility request and the new client record use it.
            if (registration.Nationality == 0)
            {
                Nationality newNationality = await _nationalityService.GetDefaultNationality();
                registration.Nationality = newNationality.Id;
            }

            if (_appSettings.General.EnableEligibilityCheck)
            {
                // ActionType.New is always sent, whatever the action argument passed to SignUp.
                var checkEligibilityResult = await _eligibilityService.CheckEligibility(new CheckEligibilityServiceRequestModel
                {
                    PersonId = registration.NationalityId,
                    SubscriptionType = registration.PaymentType,
                    Nationality = registration.Nationality,
                    PersonTypeId = registration.NationalityType,
                    ActionType = ActionType.New
                });

                if (!checkEligibilityResult.IsEligible)
                {
                    throw new KSAException(KSAExceptionCode.Client20028);
                }
            }

            // Each client gets a fresh Guid as the hashing key. The login paths later call
            // ValidatePassword with client.Guid and client.Password, so this key and this hash are
            // what FromRegistrationInputs receives to build those fields.
            Guid passwordKey = Guid.NewGuid();

            var encryptedPassword = _passwordService.HashPassword(registration.Password, passwordKey);

            Client client = Client.FromRegistrationInputs(registration, passwordKey, language, encryptedPassword);

            Client dbClient = await _clientRepository.Add(client);

            // This call is awaited before the MailChimp update, so if it throws, SignUp fails
            // after the client row already exists.
            await _adjustService.SubmitEvent(new AdjustEventParameters(AdjustEvent.Signup, registration.PaymentType, false, dbClient.Id, 0, null, registration.PhoneNumber));

            if (dbClient != null)
            {
                // If no nationality is found, MailChimp receives a null nationality name.
                var nationality = await _nationalityService.Get(dbClient.Nationality);

                await _mailChimpService.MemberAddOrUpdateAsync(new MemberDTO
                {
                    ContactNumber = dbClient.PhoneNumber,
                    Email = dbClient.Email,
                    FirstName = dbClient.FirstName,
                    LastName = dbClient.LastName,
                    Nationality = nationality?.NameEN
                });
            }

            return dbClient;
        }

        /// <summary>
        /// OTP login that also signs up unknown numbers. An existing client with no usable email is
        /// filled in from external customer and plan data. A number with no MSISDN record gets a
        /// new client built from subscriber data, and the login then runs the same post-login steps
        /// as password login.
        /// </summary>
        public async Task<SessionToken> QuickLogin(LoginMobile login, SessionTokenType sessionTokenType)
        {
            login.CleanUpInputs();

            await _confirmationCodeService.ValidateConfirmationCode(login.PhoneNumber, login.Code, OTPType.Login);

            var phoneNumber = login.PhoneNumber.RemoveCountryCode();

            // The number is looked up without its country code, and that form is also passed to
            // the later checks and put in the token.
            var clientMsisdn = await _clientMsisdnRepository.GetByBrireroNumber(phoneNumber);

            Client user = null;

            if (clientMsisdn != null)
            {
                user = await _clientRepository.Find(clientMsisdn.ClientId);

                // An empty email or the literal "NOT SET" triggers the backfill. The payment type
                // from ProfileTypeCheck is also copied to the MSISDN record, and both records are
                // saved.
                if (string.IsNullOrEmpty(user.Email) || user.Email == "NOT SET")
                {
                    CustomerInformationDTO huaweiUser = await _customerHuaweiService.QueryCustomerInformation(phoneNumber);
                    PurchasedOfferingDTO purchasedPrimaryPlan = await _offeringService.QueryPurchasedPrimaryOffering(phoneNumber);
                    // If no offering was purchased, OfferingId is compared with null. When no plan
                    // matches, ProfileTypeCheck returns the user unchanged.
                    PrimaryPlan currentPrimaryPlan = (await GetCachedPrimaryPlans()).Where(p => p.OfferingId == purchasedPrimaryPlan?.OfferingId).FirstOrDefault();

                    user = ProfileTypeCheck(user, currentPrimaryPlan);
                    // The email and the external customer id are only overwritten when the
                    // external record has an email.
                    if (!string.IsNullOrEmpty(huaweiUser.Email))
                    {
                        user.Email = huaweiUser.Email;
                        user.HuaweiCustomerId = huaweiUser.CustId.ToString();
                    }

                    clientMsisdn.PaymentType = user.PaymentType;

                    await _clientRepository.Update(user);
                    await _clientMsisdnRepository.Update(clientMsisdn);
                }
            }

            // The user is only still null here when no MSISDN record existed. The new client is
            // read back by the ClientId of the MSISDN record that AddNewClient created.
            if (user == null)
            {
                clientMsisdn = await AddNewClient(phoneNumber);

                user = await _clientRepository.Find(clientMsisdn.ClientId);
            }

            await CheckNewUser(user, phoneNumber);

            await CheckUserSimType(clientMsisdn.ClientId, phoneNumber);

            SecondaryLine secondaryLine = await GetDefaultLine(user.Id);

            return secondaryLine != null ? await _sessionTokenService.GenerateSecondaryLineToken(secondaryLine.SecondaryClientId, secondaryLine.SecondaryMSISDN.RemoveCountryCode(), sessionTokenType, user.Id, phoneNumber) : await _sessionTokenService.GenerateToken(user.Id, phoneNumber, sessionTokenType);
        }


        /// <summary>
        /// Creates a client and its default MSISDN record from external customer data, fetching
        /// that data when the caller gives none. An unmapped nationality throws Client20023 before
        /// anything is saved. The method returns the MSISDN record, not the client.
        /// </summary>
        public async Task<ClientMsisdn> AddNewClient(string phoneNumber, CustomerInformationDTO huaweiUser = null)
        {
            huaweiUser ??= await _customerHuaweiService.QueryCustomerInformation(phoneNumber);

            Client newClient = Client.FromHuaweiCustomerInfo(huaweiUser, phoneNumber);
            newClient.HuaweiCustomerId = huaweiUser.CustId.ToString();
            newClient.IsNewPool = true;

            // Nationality details
            var nationality = await _nationalityService.GetBySematiNationalityId(huaweiUser.Nationality);

            if (nationality == null)
            {
                throw new KSAException(KSAExceptionCode.Client20023, LogLevel.Error);
            }

            newClient.Nationality = nationality.Id;

            // When decoding fails, the exception is discarded, and the client is created without
            // NationalityId and NationalityType. IdType values below 255 are cast to byte, so 2
            // becomes 2, while 255 or more becomes null.
            if (huaweiUser.Certificate != null && huaweiUser.Certificate.IdNum != null)
            {
                try
                {
                    newClient.NationalityId = EncryptionHelper.Decode(huaweiUser.Certificate.IdNum, _appSettings.Huawei.EncryptionKey, 10);
                    newClient.NationalityType = huaweiUser.Certificate.IdType < 255 ? (byte)huaweiUser.Certificate.IdType : null;
                }
                catch { }
            }

            PurchasedOfferingDTO purchasedPrimaryPlan = await _offeringService.QueryPurchasedPrimaryOffering(phoneNumber);
            PrimaryPlan currentPrimaryPlan = (await GetCachedPrimaryPlans()).Where(p => p.OfferingId == purchasedPrimaryPlan?.OfferingId).FirstOrDefault();

            //This is a check between the profile type recieved from Huawei (responsible for payment type) and the Current Subscriber Offering's Profile Type
            newClient = ProfileTypeCheck(newClient, currentPrimaryPlan);

            // The client is saved first so that its generated Id can key the MSISDN record, which
            // takes the payment type decided by ProfileTypeCheck.
            Client newClientAdded = await _clientRepository.Add(newClient);

            // Default client msisdn record
            ClientMsisdn newClientMsisdn = new()
            {
                ClientId = newClientAdded.Id,
                PhoneNumber = phoneNumber,
                SubscriberStatus = SubscriberStatus.Active,
                PaymentType = newClient.PaymentType,
            };

            return await _clientMsisdnRepository.Add(newClientMsisdn);
        }

        /// <summary>
        /// When CachingEnableFreeCache is on, the entry is removed before every read, so each call
        /// reloads from _primaryPlanRepository.GetAll and stores the result again. Otherwise the
        /// entry ends at whichever expiry comes first. For example, with 7 absolute days and 1
        /// sliding day, it goes after one day without reads, or after seven days at most.
        /// Concurrent misses may each run the factory.
        /// </summary>
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            string key = CLIENT_PRIMARY_PLANS_KEY;
            if (_appSettings.General.CachingEnableFreeCache)
            {
                _cache.Remove(key);
            }

            return await _cache.GetOrCreateAsync(key, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));
                return await _primaryPlanRepository.GetAll();
            });
        }

        /// <summary>
        /// Only the email is checked for visitors: that it is not already registered and that its
        /// domain is not disposable. Both checks run concurrently.
        /// </summary>
        private async Task ValidateVisitorCredentials(string phoneNumber, string email, ActionType action)
        {
            var tasks = new List<Task>
            {
                CheckIfEmailExists(email),
                CheckIfEmailIsDisposable(email)
            };

            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Phone uniqueness is only checked for the Registration action, while the email checks
        /// always run. All checks run concurrently, and the first exception is the one that
        /// surfaces.
        /// </summary>
        private async Task ValidateCredentials(string phoneNumber, string email, ActionType action)
        {
            var tasks = new List<Task>();

            if (action == ActionType.Registration)
            {
                tasks.Add(CheckIfPhoneExists(phoneNumber));
            }

            tasks.Add(CheckIfEmailExists(email));
            tasks.Add(CheckIfEmailIsDisposable(email));

            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// A number already held by a client is rejected with Client20005.
        /// </summary>
        private async Task CheckIfPhoneExists(string phoneNumber)
        {
            var phoneExists = await _clientRepository.GetByPhoneNumber(phoneNumber);

            if (phoneExists != null)
            {
                throw new KSAException(KSAExceptionCode.Client20005);
            }
        }

        /// <summary>
        /// An email already held by a client is rejected with Client20003.
        /// </summary>
        private async Task CheckIfEmailExists(string email)
        {
            var emailExists = await _clientRepository.GetByEmail(email, false);

            if (emailExists != null)
            {
                throw new KSAException(KSAExceptionCode.Client20003);
            }
        }

        /// <summary>
        /// An email on a disposable domain is rejected with Client20002.
        /// </summary>
        private async Task CheckIfEmailIsDisposable(string email)
        {
            var emailDisposable = await _disposableDomainService.IsDisposableEmail(email);

            if (emailDisposable)
            {
                throw new KSAException(KSAExceptionCode.Client20002);
            }
        }

        /// <summary>
        /// API user login. Unlike admin login, a missing user (User21000) and a non-API user
        /// (User21005) get distinct errors. Only a wrong password gets the generic General10102.
        /// </summary>
        public async Task<SessionToken> Login(OpenLoginModel login)
        {
            login.CleanUpInputs();

            var user = await _userRepository.Get(login.Username, true) ?? throw new KSAException(KSAExceptionCode.User21000);
            if (!user.IsApiUser)
            {
                throw new KSAException(KSAExceptionCode.User21005);
            }
            if (!_passwordService.ValidatePassword(login.Password, user.Guid, user.Password))
            {
                throw new KSAException(KSAExceptionCode.General10102);
            }

            return await _sessionTokenService.GenerateApiKeyToken(user.Id);
        }

        /// <summary>
        /// Maps a plan to payment type and eligibility. Prepaid non-hybrid becomes Prepaid and
        /// Family, Postpaid non-hybrid becomes Postpaid and Individual, and any hybrid plan becomes
        /// Prepaid and Individual whatever its PaymentType. A null plan, or a non-hybrid plan with
        /// another payment type, leaves the client as it was. The same instance is changed and
        /// returned.
        /// </summary>
        private Client ProfileTypeCheck(Client user, PrimaryPlan primaryPlan)
        {
            if (primaryPlan == null)
            {
                return user;
            }
            if (primaryPlan.PaymentType == PaymentType.Prepaid && !primaryPlan.IsHybrid)
            {
                user.PaymentType = PaymentType.Prepaid;
                user.Eligibility = Eligibility.Family;
            }
            else if (primaryPlan.PaymentType == PaymentType.Postpaid && !primaryPlan.IsHybrid)
            {
                user.PaymentType = PaymentType.Postpaid;
                user.Eligibility = Eligibility.Individual;
            }
            else if (primaryPlan.IsHybrid)
            {
                user.PaymentType = PaymentType.Prepaid;
                user.Eligibility = Eligibility.Individual;
            }
            return user;
        }

        /// <summary>
        /// SimType is only filled in when it is still null. An IsESIM value of 1 maps to Esim, and
        /// any other value maps to Physical. A null response or an exception leaves it null to be
        /// retried on a later login, and exceptions are logged, not rethrown, so login goes on.
        /// </summary>
        private async Task CheckUserSimType(int clientId, string phoneNumber)
        {
            var client = await _clientMsisdnRepository.Get(clientId, phoneNumber);

            if (client != null)
            {
                if (client.SimType == null)
                {
                    SimInfoResponse esimInfo = null;

                    try
                    {
                        esimInfo = await _esimInformationService.GetSimInformation(phoneNumber);

                        if (esimInfo != null)
                        {
                            client.SimType = esimInfo.IsESIM == 1 ? SimType.Esim : SimType.Physical;
                            await _clientMsisdnRepository.Update(client);
                        }
                    }
                    catch (Exception exp)
                    {
                        _logger.LogError(exp, "Exception while getting eSIM info in login");
                    }
                }
            }
        }

        /// <summary>
        /// IsNewUser is worked out once, when it is null. If the subscriber query fails, whether
        /// with the recognised error message or any other exception, subsciberInfo stays null, no
        /// activation date is found, and IsNewUser stays null for a later try.
        /// </summary>
        private async Task CheckNewUser(Client client, string phoneNumber)
        {
            if (client.IsNewUser == null)
            {
                QuerySubAllInfoRspMsg subsciberInfo = null;

                try
                {
                    subsciberInfo = await _subscriberHuaweiService.QuerySubscriberAllInfo(new QuerySubscriberAllInformationRequest(phoneNumber, false));
                }
                catch (Exception exp)
                {
                    if (exp.Message == ((KSAExceptionCode.Huawei230018).GetDescriptionDTO()).English)
                    {
                        return;
                    }
                }

               
                string activationDate = subsciberInfo?.Subscriber?.EffectiveDate;

                if (string.IsNullOrEmpty(activationDate))
                {
                    return;
                }

                DateTime activationDateTime = ConversionHelper.ConvertHuaweiDateToDateTime(activationDate);
                // Only an activation strictly after the configured date counts as new, so an
                // activation exactly at that date does not. The setting is parsed with
                // Convert.ToDateTime, which uses the current culture.
                client.IsNewUser = activationDateTime > Convert.ToDateTime(_appSettings.General.NewUserActivationDate) ? true : false;
                client.SubscriptionDate = activationDateTime;

                await _clientRepository.Update(client);
            }
        }

        /// <summary>
        /// Both login paths use this to decide whether to issue a secondary-line token. The result
        /// is the first line flagged IsDefault, or null when there are no lines or none is default.
        /// </summary>
        private async Task<SecondaryLine> GetDefaultLine(int clientId)
        {
            IEnumerable<SecondaryLine> availableLines = await _secondaryLineRepository.GetByPrimaryClient(clientId);

            if (availableLines == null || !availableLines.Any())
            {
                return null;
            }

            SecondaryLine defaultSecondaryLine = availableLines.FirstOrDefault(x => x.IsDefault);

            return defaultSecondaryLine == null ? null : defaultSecondaryLine;
        }

        /// <summary>
        /// The game configuration is fetched first, then the client's existing game tokens are
        /// deleted before the new token is generated for that configuration's Id.
        /// </summary>
        public async Task<SessionToken> GenerateGameSessionToken(GenerateGameSessionTokenRequest request, int clientId)
        {
            GameConfiguration config = await _benefitGameService.GetGameConfiguration(request.BenefitId);

            await _sessionTokenService.DeleteGameTokens(clientId);

            return await _sessionTokenService.GenerateGameSessionToken(config.Id, clientId);
        }

        /// <summary>
        /// Removes the client's token for a single game configuration, while DeleteGameTokens in
        /// GenerateGameSessionToken removes all of them.
        /// </summary>
        public async Task DeleteGameToken(int clientId, int gameConfigId)
        {
            await _sessionTokenService.DeleteGameToken(clientId, gameConfigId);
        }
    }
}
