/*
 * Handles the account side of clients: password change and reset, sending confirmation codes,
 * profile and nationality updates, cloning a client into a derived record, grid and totals
 * queries, and creating a client from a phone number. The constructor resolves every collaborator
 * once from the service provider. Most methods follow one pattern: load a Client through the
 * client repository, check the input, change fields, then save with Update. AddNewClient chains
 * the external customer query, a nationality lookup, decoding of the ID number and a match against
 * the cached primary plans, then inserts a Client (or reuses one) and a ClientMsisdn row. Primary
 * plans are shared across calls through the base class memory cache under a fixed key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Services.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Entities.API.Models.Auth;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.Database.Models;
using TorroRex.Services.Services.Contracts;
using TorroRex.Entities.Database.Models.Semati;
using TorroRex.Entities.Database.Models.Semati.IndividualService;
using TorroRex.Entities.Enums;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.ClientModels;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.NationalityModels;
using TorroRex.Common.Helpers;
using Microsoft.Extensions.Logging;
using TorroRex.Services.Strategies.Email;
using TorroRex.Entities.API.Models.EmailModels;
using Microsoft.Extensions.Configuration;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Repositories.Repositories.Contracts.Plans;

namespace TorroRex.Services.Services
{
    public partial class ClientService : BaseService, IClientService
    {
        private readonly ICustomerHuaweiService _customerHuaweiService;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly ISubscriberHuaweiService _subscriberHuaweiService;
        private readonly IPasswordService _passwordService;
        private readonly IClientRepository _clientRepository;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly IOTPCodeService _otpCodeService;
        private readonly IOtoOrderRepository _otoOrderRepository;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly INationalityRepository _nationalityRepository;
        private readonly IExtraSimOtoOrderRepository _extraSimOtoOrder;
        private readonly IEmailSendingStrategy<ChangePasswordEmailData> _changePasswordEmailStrategy;
        private readonly IHuaweiOrderService _orderService;
        private readonly ICommitmentService _commitmentService;
        private readonly IPickEsimService _pickEsimService;        
        private readonly INumberPortabilityRepository _portabilityRepository;
        private readonly IOperatorRepository _operatorRepository;
        private readonly IRandomGeneratorService _rng;
        private readonly ISecurityPINService _securityPINService;
        private readonly IEsimInformationService _simInfoService;
        private readonly ILogger<ClientService> _logger;
        protected readonly IDeliveryOrderDetailsRepository _deliveryDetailsRepository;
        protected readonly IPromissoryNoteRepository _promissoryNoteRepository;
        protected readonly ISecondaryLineRepository _secondaryLineRepository;
        private readonly IAccountHuaweiService _accountHuaweiService;
        private readonly IChangeCustomerProfileService _changeCustomerProfileService;
        private readonly Contracts.Semati.IMobileVerificationService _mobileVerificationService;
        private readonly IActivationTokenProcessRepository _activationTokenProcessRepository;
        private readonly IT2Service _t2Service;
        private readonly IAdjustService _adjustService;
        private readonly ILineTerminationReasonRepository _reasonRepository;
        private readonly IJuniorBlueLogRepository _juniorBlueLogRepository;

        private readonly ISecondaryPlanRepository _secondaryPlanRepository;
        /// <summary>
        /// Memory cache key for the full primary plan list that GetCachedPrimaryPlans loads from
        /// the repository.
        /// </summary>
        const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";
        const int INVALID_NATIONALITY_CODE = -1;
        public const string RESOURCE_SOLD = "1231000178";
        public const string STATUS_IN_CORRECT = "1231000149";
        protected const string SECONDARYPLAN_CACHE_KEY = "secondaryPlanCacheKey";

        /// <summary>
        /// Dependencies are pulled from the provider through extension getters rather than
        /// constructor parameters. The base class receives the same provider and cache, and that
        /// cache is the _cache used by GetCachedPrimaryPlans. _rng and _logger use
        /// GetRequiredService, which throws InvalidOperationException if the service is not
        /// registered.
        /// </summary>
        public ClientService(IServiceProvider services, IMemoryCache memoryCache) : base(services, memoryCache)
        {
            _customerHuaweiService = services.GetCustomerHuaweiService();
            _offeringHuaweiService = services.GetOfferingHuaweiService();
            _subscriberHuaweiService = services.GetSubscriberHuaweiService();
            _passwordService = services.GetPasswordService();
            _clientRepository = services.GetClientRepository();
            _primaryPlanRepository = services.GetPrimaryPlanRepository();
            _nationalityRepository = services.GetNationalityRepository();
            _otpCodeService = services.GetOTPCodeService();
            _otoOrderRepository = services.GetOtoOrderRepository();
            _clientMsisdnRepository = services.GetClientMsisdnRepository();
            _changePasswordEmailStrategy = services.GetChangePasswordEmailStrategy();
            _extraSimOtoOrder = services.GetExtraSimOtoOrderRepository();
            _orderService = services.GetOrderHuaweiService();
            _pickEsimService = services.GetPickEsimService();
            _operatorRepository = services.GetOperatorRepository();
            _portabilityRepository = services.GetNumberPortabilityRepository();
            _commitmentService = services.GetCommitmentService();
            _securityPINService = services.GetSecurityPINService();
            _simInfoService = services.GetEsimInformationService();
            _deliveryDetailsRepository = services.GetDeliveryOrderDetailsRepository();
            _promissoryNoteRepository = services.GetPromissoryNoteRepository();
            _secondaryLineRepository = services.GetSecondaryLineRepository();
            _rng = services.GetRequiredService<IRandomGeneratorService>();
            _logger = services.GetRequiredService<ILogger<ClientService>>();
            _accountHuaweiService = services.GetAccountHuaweiService();
            _changeCustomerProfileService = services.GetChangeCustomerProfileService();
            _mobileVerificationService = services.GetMobileVerificationService();
            _activationTokenProcessRepository = services.GetActivationTokenProcessRepository();
            _t2Service = services.GetT2Service();
            _adjustService = services.GetAdjustService();
            _reasonRepository = services.GetLineTerminationReasonRepository();
            _juniorBlueLogRepository = services.GetJuniorBlueLogRepository();
            _secondaryPlanRepository = services.GetSecondaryPlanRepository();
        }

        /// <summary>
        /// Checks run from cheapest to costliest: the three in-memory comparisons reject bad input
        /// before any database read. Same old and new password, a mismatched repeat, and a weak new
        /// password each map to their own exception code.
        /// </summary>
        public async Task ChangePassword(ChangePasswordDTO changePasswordDto, int clientId, ServiceLanguage language)
        {
            if (changePasswordDto.OldPassword == changePasswordDto.NewPassword)
            {
                throw new KSAException(KSAExceptionCode.General.SamePassword);
            }

            if (changePasswordDto.NewPassword != changePasswordDto.RepeatPassword)
            {
                throw new KSAException(KSAExceptionCode.General.PasswordsDoNotMatch);
            }

            if (!changePasswordDto.NewPassword.PasswordMeetsRequirements())
            {
                throw new KSAException(KSAExceptionCode.General.WeakPassword);
            }

            var client = await _clientRepository.Find(clientId);

            // The stored hash is checked together with the client's Guid. The new hash below is
            // built with the same Guid, so later ValidatePassword calls keep working.
            if (!_passwordService.ValidatePassword(changePasswordDto.OldPassword, client.Guid, client.Password))
            {
                throw new KSAException(KSAExceptionCode.General.InvalidCredentials);
            }

            client.Password = _passwordService.HashPassword(changePasswordDto.NewPassword, client.Guid);
            await _clientRepository.Update(client);
            // The email is sent only after Update has finished. If sending throws, the new
            // password is already stored and the exception still reaches the caller.
            await _changePasswordEmailStrategy.Send(language, new ChangePasswordEmailData { Client = client});
        }

        /// <summary>
        /// A null model and an empty address are rejected with different codes, so callers can tell
        /// a missing body from a blank field.
        /// </summary>
        public async Task SendPasswordResetOTP(EmailModel email, ServiceLanguage language)
        {
            if (email == null)
            {
                throw new KSAException(KSAExceptionCode.General.EmptyCredentials);
            }

            if (string.IsNullOrEmpty(email.Email))
            {
                throw new KSAException(KSAExceptionCode.Client.EmptyEmail);
            }

            var client = await _clientRepository.GetByEmail(email.Email, true);

            if (client == null)
            {
                throw new KSAException(KSAExceptionCode.Client.UserDoesntExist);
            }

            // The code goes to the address the caller supplied, which GetByEmail has just matched
            // to an existing client.
            await _otpCodeService.SendEmailConfirmationCode(language, email.Email, client);
        }


        /// <summary>
        /// Unlike SendPasswordResetOTP, this takes the language from the stored client rather than
        /// from the request.
        /// </summary>
        public async Task SendChangePasswordEmail(ChangePasswordRequest request)
        {
            var client = await _clientRepository.Find(request.ClientId);

            if (client == null)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientDoesNotExist);
            }

            var email = !string.IsNullOrWhiteSpace(client.CommunicationEmail) ?
                client.CommunicationEmail :
                client.Email;

            await _otpCodeService.SendEmailConfirmationCode(client.Language, email, client);
        }

        /// <summary>
        /// The token is resolved to a client first, so an unknown token fails with
        /// InvalidPasswordResetToken before the expiry or password checks run.
        /// </summary>
        public async Task ResetPassword(ResetPasswordModel resetPasswordModel)
        {
            var client = await _clientRepository.GetByResetToken(resetPasswordModel.ResetToken)
                ?? throw new KSAException(KSAExceptionCode.Client.InvalidPasswordResetToken);

            // The comparison is inclusive, so a token whose expiration equals the current UTC time
            // is already treated as expired.
            if (client.PasswordResetTokenExpiration <= DateTime.UtcNow)
            {
                throw new KSAException(KSAExceptionCode.Client.PasswordResetTokenExpired);
            }

            if (resetPasswordModel.Password != resetPasswordModel.RepeatPassword)
            {
                throw new KSAException(KSAExceptionCode.General.PasswordsDoNotMatch);
            }

            if (!resetPasswordModel.Password.PasswordMeetsRequirements())
            {
                throw new KSAException(KSAExceptionCode.General.WeakPassword);
            }

            // Clearing the token and its expiration makes the token single use: a second call with
            // it no longer finds a client. FailedAttempt is also reset to 0, so failed attempts
            // counted before the reset do not carry over.
            client.PasswordResetToken = null;
            client.PasswordResetTokenExpiration = null;
            client.FailedAttempt = 0;

            // The new hash is built with the client's existing Guid, the same value ChangePassword
            // validates against.
            client.Password = _passwordService.HashPassword(resetPasswordModel.Password, client.Guid);

            await _clientRepository.Update(client);
        }

        public async Task<Client> Get(int id)
        {
            return await _clientRepository.Find(id);
        }

        /// <summary>
        /// Copies person data from an external response onto an existing client and saves it, so
        /// fields absent from the response overwrite stored values with null.
        /// </summary>
        public async Task UpdateClientData(int id, PersonResponseModel clientData)
        {

            var client = await _clientRepository.Find(id);

            if (client == null)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientNotFound);
            }

            // A blank or whitespace-only birthdate becomes null. Otherwise the text must match
            // yyyy-MM-dd exactly under the invariant culture, e.g. "1990-04-07". Any other shape
            // makes ParseExact throw FormatException.
            client.BirthDate = string.IsNullOrEmpty(clientData.Birthdate?.Trim()) ? (DateTime?)null: DateTime.ParseExact(clientData.Birthdate.Trim(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            client.Gender = clientData.Gender.Trim().StringToEnum<Gender>();
            // Fields with the Tr prefix fill the plain name properties, and the unprefixed fields
            // fill the AR properties. Each value is trimmed, and a null stays null.
            client.FirstName = clientData.TrFirst?.Trim();
            client.FirstNameAR = clientData.First?.Trim();
            client.LastName = clientData.TrFamily?.Trim();
            client.LastNameAR = clientData.Family?.Trim();
            client.FatherName = clientData.TrFather?.Trim();
            client.FatherNameAR = clientData.Father?.Trim();
            client.GrandFatherName = clientData.TrGrandfather?.Trim();
            client.GrandFatherNameAR = clientData.Grandfather?.Trim();

            await _clientRepository.Update(client);

        }

        /// <summary>
        /// Validation uses the NationalityId from the request when it is given and the stored one
        /// otherwise. This lets the ID number and the nationality change together and still be
        /// checked as a pair.
        /// </summary>
        public async Task ChangeNationalityOrNationalId(ChangeSematiNationalityRequest request, int clientId)
        {
            var client = await _clientRepository.Find(clientId) ?? throw new KSAException(KSAExceptionCode.Client.ClientNotFound); ;
            ValidateChangeNationality(request.SematiNationalityId, request.NationalityId ?? client.NationalityId);

            var nationality = await _nationalityRepository.GetBySematiNationalityId(request.SematiNationalityId);

            if (nationality == null)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientsNationalityNotFound);
            }

            // The stored Nationality is the local nationality row Id, not the SematiNationalityId
            // from the request. NationalityId is replaced only when the request has a non-empty
            // value.
            client.Nationality = nationality.Id;
            if (!string.IsNullOrEmpty(request.NationalityId))
            {
                client.NationalityId = request.NationalityId;
            }
            await _clientRepository.Update(client);
            // The client update above is already saved before this block runs. Any exception while
            // expiring the activation token is caught and dropped, so it never undoes or fails the
            // nationality change.
            try
            {

                var latestOrder = await _otoOrderRepository.GetClientsLatestOrder(clientId);
                ActivationTokenProcess activationProcess = null;
                if (latestOrder != null)
                {
                    // Only the activation process of the client's most recent order is looked up.
                    // Flagging it IsExpired makes that token unusable after the nationality
                    // change.
                    activationProcess = await _activationTokenProcessRepository.GetActivationInfoByOrderId(latestOrder.Id);
                }

                if (activationProcess != null)
                {
                    activationProcess.IsExpired = true;
                    await _activationTokenProcessRepository.Update(activationProcess);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Two rules apply to the ID's leading digit. An ID starting with "1" must be paired with
        /// code 113, and an ID starting with "2" must not be. For example, ("1…", 50) and ("2…",
        /// 113) both throw NationalityMistmatch, while ("1…", 113) passes. IDs starting with any
        /// other digit pass both checks, and any code below 1 is rejected first.
        /// </summary>
        private void ValidateChangeNationality(int sematiNationalityId, string nationalityId)
        {
            var KSA =  "1";
            var NonKSA = "2";
            var NonKSACode =  113;
            if (sematiNationalityId < 1)
            {
                throw new KSAException(KSAExceptionCode.Client.InvalidMobilityCode);
            }
            if (nationalityId.StartsWith(KSA) && sematiNationalityId != NonKSACode)
            {
                throw new KSAException(KSAExceptionCode.Client.NationalityMistmatch);
            }

            if (nationalityId.StartsWith(NonKSA) && sematiNationalityId == NonKSACode)
            {
                throw new KSAException(KSAExceptionCode.Client.NationalityMistmatch);
            }
        }
        /// <summary>
        /// Applies the same rules as ValidateChangeNationality, but always against the stored
        /// NationalityId. It only updates Nationality, and it does not touch activation tokens.
        /// </summary>
        public async Task ChangeNationality(ChangeNationalityRequest request)
        {
            var client = await _clientRepository.Find(request.ClientId) ?? throw new KSAException(KSAExceptionCode.Client.ClientNotFound);
            
            var KSA =  "1";
            var NonKSA = "2";
            var NonKSACode =  113;
            if (request.SematiNationalityId < 1)
            {
                throw new KSAException(KSAExceptionCode.Client.InvalidMobilityCode);
            }
            if (client.NationalityId.StartsWith(KSA) && request.SematiNationalityId != NonKSACode)
            {
                throw new KSAException(KSAExceptionCode.Client.NationalityMistmatch);
            }

            if (client.NationalityId.StartsWith(NonKSA) && request.SematiNationalityId == NonKSACode)
            {
                throw new KSAException(KSAExceptionCode.Client.NationalityMistmatch);
            }

            var nationality = await _nationalityRepository.GetBySematiNationalityId(request.SematiNationalityId);

            if (nationality == null)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientsNationalityNotFound);
            }

            client.Nationality = nationality.Id;
            await _clientRepository.Update(client);
        }

        /// <summary>
        /// Builds a derived record from an existing client: it loads the client by id, copies it
        /// with Clone, and inserts the copy as a new row.
        /// </summary>
        public async Task<Client> CloneClient(int clientId, SimType simType, ClientStatus clientStatus)
        {
            //Get client
            var arafMobileClient = await this.Get(clientId);

            //Clone client and data
            var newClient = (Client)arafMobileClient.Clone();
            newClient.SimType = simType;
            newClient.Status = clientStatus;
            // The copy gets its own Guid, so a password hashed for it later does not depend on the
            // source client's Guid.
            newClient.Guid = Guid.NewGuid();
            newClient.Email = arafMobileClient.Email + "_Junior";
            newClient.Password = "NOT SET";
            newClient.RegistrationDate = DateTime.UtcNow;

            return await _clientRepository.Add(newClient);
        }

        /// <summary>
        /// This overload does the same work on a Client the caller has already loaded, which saves
        /// a repository lookup.
        /// </summary>
        public async Task<Client> CloneClient(Client client, SimType simType, ClientStatus clientStatus)
        {

            //Clone client and data
            var newClient = (Client)client.Clone();
            newClient.SimType = simType;
            newClient.Status = clientStatus;
            newClient.Guid = Guid.NewGuid();
            newClient.Email = client.Email + "_Junior";
            newClient.Password = "NOT SET";
            newClient.RegistrationDate = DateTime.UtcNow;

            return await _clientRepository.Add(newClient);
        }

        /// <summary>
        /// Throws ClientNotFound instead of returning null, then maps the entity to its view model.
        /// </summary>
        public async Task<ClientDetailView> GetDetails(int id)
        {
            var client = await _clientRepository.Find(id);

            if (client == null)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientNotFound);
            }

            return ClientDetailView.FromClient(client);
        }

        /// <summary>
        /// Wraps the repository's grid result in BaseListResponse without changing it.
        /// </summary>
        public async Task<BaseListResponse<ClientGridView>> GetGridView(ClientParameters parameters) => new BaseListResponse<ClientGridView>(await _clientRepository.GetGridView(parameters));

        public async Task<ClientTotals> GetClientTotals(ClientParameters parameters)
        {
            // Totals are computed by the repository over the filtered set, with "Id" passed as the
            // key column name.
            return await _clientRepository.GetTotals<ClientParameters,ClientTotals>(parameters,"Id");
        }

        public async Task<TotalsBase<ClientGridView>> GetTotalsWithData(ClientParameters parameters)
        {
            // The same "Id" key column is used here, but the call returns the totals together with
            // the grid rows.
            return await _clientRepository.GetTotalsViewReport<WebParameters, ClientGridView>(parameters, "Id");
        }

        /// <summary>
        /// Creates a local client and phone-number link from the external customer record for
        /// phoneNumber. An existing client with the same email is reused where the rule below
        /// allows it.
        /// </summary>
        public async Task<ClientMsisdn> AddNewClient(string phoneNumber)
        {
            var huaweiUser = await _customerHuaweiService.QueryCustomerInformation(phoneNumber);

            var client = Client.FromHuaweiCustomerInfo(huaweiUser, phoneNumber);
            // The external customer id is stored as text on the client.
            client.HuaweiCustomerId = huaweiUser.CustId.ToString();
            // The nationality code in the external record must map to a local nationality row. If
            // it does not, the call throws with LogLevel.Error before anything is written.
            var sematiNationality = await _nationalityRepository.GetBySematiNationalityId(huaweiUser.Nationality);

            if (sematiNationality == null)
            {
                throw new KSAException(KSAExceptionCode.Client.InvalidNationalityId, LogLevel.Error);
            }

            client.Nationality = sematiNationality.Id;

            // The ID number is decoded only when a certificate with an IdNum is present. A
            // decoding failure is swallowed and leaves NationalityId as it was before this block.
            if (huaweiUser.Certificate != null && huaweiUser.Certificate.IdNum != null)
            {
                try
                {
                    client.NationalityId = EncryptionHelper.Decode(
                        huaweiUser.Certificate.IdNum,
                        AppSettings.Huawei.EncryptionKey,
                        10);
                }
                catch
                {
                }
            }


            // The primary offering is matched by OfferingId against the cached plan list. If
            // several plans share that id, the first one wins, and if none match, primaryPlan is
            // null.
            var purchasedPrimaryPlan = await _offeringHuaweiService
                .QueryPurchasedPrimaryOffering(phoneNumber);

            var primaryPlan = (await GetCachedPrimaryPlans())
                .Where(p => p.OfferingId == purchasedPrimaryPlan?.OfferingId)
                .FirstOrDefault();

            // ProfileTypeCheck returns the client to continue with, so its result replaces the
            // local variable.
            client = ProfileTypeCheck(client, primaryPlan);

            Client addedClient;
            // Checks if client is Military and checks type of msisdn
            if (phoneNumber.RemoveCountryCode().ElementAtOrDefault(0) == '8')
            {
                // If client is Military and msisdn is a military number, the client is added
                // else the client email is searched and a new client entry is added if there is no client with that email
                addedClient = await _clientRepository.Add(client);
            }
            else
            {
                // If non-military number the client email is searched and a new entry of client is added if the entry
                // for client is not already present.
                var searchedClient = client.Email != "NOT SET" ? await _clientRepository.GetClientByEmail(client.Email) :
                    null;
                // "NOT SET" acts as a marker for a missing email and skips the lookup. A client
                // found by email is reused as it is, without saving the new data from the external
                // record.
                addedClient = searchedClient == null ? await _clientRepository.Add(client) : searchedClient;
            }

            // The link points at whichever client was added or reused. PaymentType still comes
            // from the client built from the external record.
            var clientMsisdn = new ClientMsisdn
            {
                ClientId = addedClient.Id,
                PhoneNumber = phoneNumber,
                SubscriberStatus = SubscriberStatus.STATUS_1401,
                PaymentType = client.PaymentType
            };

            var addedClientMsisdn = await _clientMsisdnRepository.Add(clientMsisdn);

            return addedClientMsisdn;
        }

        /// <summary>
        /// Returns all primary plans, either from the memory cache or, when the cache is empty,
        /// from the repository.
        /// </summary>
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            var cacheKey = CLIENT_PRIMARY_PLANS_KEY;

            // When CachingEnableFreeCache is on, the entry is removed on every call, so each call
            // reloads from the repository.
            if (AppSettings.General.CachingEnableFreeCache)
            {
                _cache.Remove(cacheKey);
            }

            return await _cache.GetOrCreateAsync(cacheKey, async entry =>
            {
                // Both expirations apply, and whichever comes first evicts the entry. For example,
                // with an absolute limit of 7 days and a sliding limit of 1, an entry unused for a
                // day is dropped, and even a constantly read entry is dropped after 7 days.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(AppSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(AppSettings.General.cachingSlidingExpirationDays));

                return await _primaryPlanRepository.GetAll();
            });
        }
    }
}
