/*
 * Handles the port-in side of number portability. It stores a port-in request once the OTP code
 * passes, returns a client's latest request with its current operator, and polls the MNP order
 * status through the subscriber service on Hangfire until the order completes, is cancelled or is
 * rejected. On completion the client is activated, the number is added to the client's MSISDN list
 * and a contract email is sent. Private helpers check an order's payment and activation timing,
 * cancel a number through the individual service, copy identity data onto a client, look up a
 * Huawei customer id, cache nationalities and record applied promo codes. Every dependency is
 * resolved once in the constructor and kept in readonly fields that the rest of the partial class
 * shares.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Services.Base;
using TorroRex.Entities.API.Models.Portability;
using TorroRex.Entities.Enums;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Services.Contracts.Semati;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Entities.Database.Models;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System;
using Hangfire;
using GlobalVariables = TorroRex.Common.AppSettings;
using TorroRex.Common;
using TorroRex.Entities.Database.Models.Semati.IndividualService;
using TorroRex.Entities.API.Models.SematiModels.IndividualService;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Common.Extensions;
using System.Globalization;
using TorroRex.Entities.API.Models;
using ClosedXML.Excel;

namespace TorroRex.Services.Services
{
    public partial class NumberPortabilityService : BaseService, INumberPortabilityService
    {
        private readonly INumberPortabilityRepository _portabilityRepository;
        private readonly ISmsService _smsService;
        private readonly IClientRepository _clientRepository;
        private readonly IOTPCodeService _otpCodeService;
        private readonly IOtoOrderRepository _orderRepository;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly IEContractService _eContractService;
        private readonly IPaymentRepository _paymentRepository;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly INationalityRepository _nationalityRepository;
        private readonly IBlacklistedNationalIDRepository _blacklistedNationalIDRepository;
        private readonly IInventoryHuaweiService _inventoryService;
        private readonly IOperatorRepository _operatorRepository;
        private readonly IHuaweiOrderService _huaweiOrderService;
        private readonly IPickEsimService _pickEsimService;
        private readonly ISubscriberHuaweiService _subscriberService;
        private readonly ICustomerHuaweiService _customerHuaweiService;
        private readonly IIndividualService _individualService;
        private readonly ILogger<NumberPortabilityService> _logger;
        private readonly IChangeCustomerProfileService _changeCustomerProfileService;
        private readonly IExtraSimOtoOrderRepository _extraSimOrderRepository;
        private readonly IAdjustService _adjustService;
        private readonly ICommitmentService _commitmentService;
        private readonly IClientService _clientService;
        private readonly IGlobalSettingsService _globalSettingsService;
        private readonly IUtilityHuaweiService _utilityHuaweiService;
        private readonly IAcquisitionPromoCodeLogRepository _PromoLogRepository;
        private readonly IAcquisitionPromoCodeOffersRepository _PromoOffersRepository;
        private readonly IAcquisitionPromoCodeService _PromoLogService;
        private readonly IReferralCodeLogRepository _referralLogRepository;
        private readonly IReferralCodeLogService _ReferralCodeLogService;
        private readonly IReferralCodeOffersRepository _referralOffersRepository;
        private readonly ISecondaryPlanRepository _secondaryPlanRepository;
        private readonly IAcquisitionPromoCodeRepository _PromoRepository;
        private readonly IClientReferralCodeInfoRepository _clientReferralCode;
        private readonly IReferralCodeOffersRepository _referralOffer;
        private readonly IITGService _iTGService;
        private readonly IAlhilaService _prirenoervice;
        private readonly IClientReferralCodeInfoService _clientReferralcodeService;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IPromoCodeRepository _batchPromoCodeRepository;
        private readonly IPromoCodeBatchRepository _batchRepository;
        private readonly IPromoCodeBatchPlanRepository _batchPlanRepository;
        private readonly IPromoCodePoolRepository _poolRepository;
        private readonly IPromoCodePoolPlanRepository _poolPlanRepository;
        private const int INVALID_NATIONALITY_CODE = -1;
        public const string RESOURCE_SOLD = "1231000178";
        public const string STATUS_IN_CORRECT = "1231000149";
        /// <summary>
        /// Memory cache key for the full nationality list that GetCachedNationalities loads from
        /// the nationality repository.
        /// </summary>
        private const string NATIONALITY_KEY = "Nationality:get-all#";
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";

        /// <summary>
        /// The base class receives the provider and the memory cache, and GetCachedNationalities
        /// later reads that cache as _memoryCache. Each field is filled from an extension getter on
        /// the provider, and the logger comes from GetRequiredService.
        /// </summary>
        public NumberPortabilityService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _smsService = serviceProvider.GetSmsService();
            _portabilityRepository = serviceProvider.GetNumberPortabilityRepository();
            _clientRepository = serviceProvider.GetClientRepository();
            _otpCodeService = serviceProvider.GetOTPCodeService();
            _orderRepository = serviceProvider.GetOtoOrderRepository();
            _extraSimOrderRepository = serviceProvider.GetExtraSimOtoOrderRepository();
            _paymentRepository = serviceProvider.GetPaymentRepository();
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _eContractService = serviceProvider.GetEContractService();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _nationalityRepository = serviceProvider.GetNationalityRepository();
            _blacklistedNationalIDRepository = serviceProvider.GetBlacklistedNationalIDRepository();
            _inventoryService = serviceProvider.GetInventoryHuaweiService();
            _operatorRepository = serviceProvider.GetOperatorRepository();
            _subscriberService = serviceProvider.GetSubscriberHuaweiService();
            _huaweiOrderService = serviceProvider.GetOrderHuaweiService();
            _pickEsimService = serviceProvider.GetPickEsimService();
            _customerHuaweiService = serviceProvider.GetCustomerHuaweiService();
            _individualService = serviceProvider.GetIndividualSematiService();
            _logger = serviceProvider.GetRequiredService<ILogger<NumberPortabilityService>>();
            _changeCustomerProfileService = serviceProvider.GetChangeCustomerProfileService();
            _adjustService = serviceProvider.GetAdjustService();
            _commitmentService = serviceProvider.GetCommitmentService();
            _clientService = serviceProvider.GetClientService();
            _globalSettingsService = serviceProvider.GetGlobalSettingsService();
            _utilityHuaweiService = serviceProvider.GetUtilityHuaweiService();
            _PromoLogRepository = serviceProvider.GetAcquisitionPromoCodeLogRepository();
            _PromoOffersRepository = serviceProvider.GetAcquisitionPromoCodeOffersRepository();
            _PromoLogService = serviceProvider.GetAcquisitionPromoCodeService();
            _referralLogRepository = serviceProvider.GetReferralCodeLogRepository();
            _referralOffersRepository = serviceProvider.GetReferralCodeOffersRepository();
            _ReferralCodeLogService = serviceProvider.GetReferralCodeLogService();
            _secondaryPlanRepository = serviceProvider.GetSecondaryPlanRepository();
            _PromoRepository = serviceProvider.GetAcquisitionPromoCodeRepository();
            _clientReferralCode = serviceProvider.GetClientReferralCodeInfoRepository();
            _referralOffer = serviceProvider.GetReferralCodeOffersRepository();
            _iTGService = serviceProvider.GetITGService();
            _prirenoervice = serviceProvider.GetAlhilaferService();
            _clientReferralcodeService = serviceProvider.GetClientReferralCodeInfoService();
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
            _batchPromoCodeRepository = serviceProvider.GetPromoCodeRepository();
            _batchRepository = serviceProvider.GetPromoCodeBatchRepository();
            _batchPlanRepository = serviceProvider.GetPromoCodeBatchPlanRepository();
            _poolRepository = serviceProvider.GetPromoCodePoolRepository();
            _poolPlanRepository = serviceProvider.GetPromoCodePoolPlanRepository();
        }
        /// <summary>
        /// Builds the localized view of the client's most recent port-in request together with the
        /// operator the number is leaving. A missing client id is rejected before any lookup, and a
        /// client with no request gets NoCurrentPortIn instead of a null result.
        /// </summary>
        public async Task<PortInApplicationDTO> GetOrder(int? clientId, ServiceLanguage language = default)
        {
            if (!clientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.Client.NoClientId);
            }
            var porting = await _portabilityRepository.GetLatestOrder(clientId.Value);
            if (porting is null)
            {
                throw new KSAException(KSAExceptionCode.Portability.NoCurrentPortIn);
            }
            var existingOperator = await _operatorRepository.Find(porting.CurrentOperatorId);
            return new PortInApplicationDTO(porting, existingOperator, language);
        }

        public async Task ValidatePortNumber(SubmitPortInApplication request)
        {
        }
        /// <summary>
        /// Submit Port In
        /// </summary>
        public async Task<NumberPortingApplicationResponse> SubmitPortInApplication(SubmitPortInApplication request, int? clientId)
        {
            // The request is checked for null before the client id, so a call with both missing
            // reports IncorrectParameters.
            if (request is null)
            {
                throw new KSAException(KSAExceptionCode.General.IncorrectParameters);
            }
            if (!clientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.Client.NoClientId);
            }
            // The code is checked before the insert and its result is not inspected, so a bad code
            // must surface as an exception for the request to be left unstored.
            await _otpCodeService.ValidateConfirmationCode(request.CurrentMsisdn, request.OtpCode, OTPType.ConfirmSimPurchase);
            // The MSISDN is stored in Saudi national format, the same form IsNumberRequestedPortIn
            // builds before it searches, so both match regardless of how the caller wrote the
            // number. A new request starts InProgress with a UTC timestamp.
            var portIn = await _portabilityRepository.Add(new PortInRequest
            {
                ClientId = clientId.Value,
                MSISDN = request.CurrentMsisdn.ToSaudiNationalNumber(),
                CurrentOperatorId = request.CurrentOperatorId,
                Status = NumberPortingStatus.InProgress,
                RequestedAt = DateTime.UtcNow,
            });

            return new NumberPortingApplicationResponse(portIn);
        }

        /// <summary>
        /// The log texts tie this call to a failed Huawei order creation. Outside preproduction it
        /// asks the individual service to cancel the number with the caller's IAM token. In
        /// preproduction that external call is skipped, but the order's individual-check flag is
        /// still cleared and saved.
        /// </summary>
        private async Task CancelMobilNumber(string token, OtoOrder order, Nationality nationality, Client client)
        {
            _logger.LogTrace("Semati try to Cancel Mobile Number {MSISDN} When Huawei Fail to create Order : {order}", order.MSISDN, order.Id);
            if (!GlobalVariables.General.IsPreproduction())
            {
                await _individualService.CancelMobileNumber(new BaseIndividualServiceRequestModel
                {
                    IAMToken = token,
                    MSISDN = order.MSISDN
                }, nationality, client);
            }
            // Clearing the flag and saving the order marks the individual check as no longer
            // complete for this order.
            SetIndividualCheck(order, false);
            await _orderRepository.Update(order);
            _logger.LogInformation("Semati Canceled Mobile Number {MSISDN} When Huawei Fail to create Order : {order}", order.MSISDN, order.Id);
        }

        /// <summary>
        /// Overload that sets the flag to the given value; the parameterless overload further down
        /// always sets it to true.
        /// </summary>
        private void SetIndividualCheck(OtoOrder order, bool Completed)
        {
            order.IndividualCheckComplete = Completed;
        }

        /// <summary>
        /// Gate run against an order before activation; every failed check throws a KSAException
        /// and a passing order returns with no result.
        /// </summary>
        private async Task ValidateOrder(OtoOrder order)
        {
            if (order is null)
            {
                throw new KSAException(KSAExceptionCode.Order.NotFound);
            }
            // A Paid payment for the order is preferred. The fallback to any payment for the order
            // lets a pending payment be told apart from no payment at all.
            var payment = (await _paymentRepository.GetManyByPaymentStatus(order.OtoOrderId, PaymentStatus.Paid)).FirstOrDefault();
            if (payment is null)
            {
                payment = await _paymentRepository.GetByOrderId(order.OtoOrderId);
            }
            if (payment is null)
            {
                throw new KSAException(KSAExceptionCode.Payment.NotFound);
            }
            // An unpaid order with a pending payment gives PaymentPending. Past that, the order
            // and the payment must both be Paid. For example, an order marked Paid with a Pending
            // payment skips this check and then fails the next one with NotPaid.
            if (order.PaymentStatus != DeliveryPaymentStatus.Paid && payment.Status == PaymentStatus.Pending)
            {
                throw new KSAException(KSAExceptionCode.Order.PaymentPending);
            }
            if (order.PaymentStatus != DeliveryPaymentStatus.Paid || payment.Status != PaymentStatus.Paid)
            {
                throw new KSAException(KSAExceptionCode.Order.NotPaid);
            }
            // The activation cool-down applies only in production, and an order that has never
            // been activated skips it.
            if (GlobalVariables.General.IsProduction())
            {
                if (order.LastActivationDate.HasValue)
                {
                    // Example: with AllowedActivationTimeInMinutes at 10 and the last activation 4
                    // minutes ago, 4 < 10 throws ActivationTooSoon. At 10 minutes or more the
                    // order passes.
                    var elapsed = DateTime.UtcNow - order.LastActivationDate;
                    if (elapsed.GetValueOrDefault().TotalMinutes < GlobalVariables.General.AllowedActivationTimeInMinutes)
                    {
                        throw new KSAException(KSAExceptionCode.Order.ActivationTooSoon);
                    }
                }
            }
        }

        /// <summary>
        /// One polling pass, run by Hangfire. Each pass records the latest MNP status on the
        /// request and either finishes the port-in or schedules another pass.
        /// </summary>
        public async Task CheckMNPOrderStatus(PortInRequest portInRequest, int orderId, int? clientAddressId, ServiceLanguage language)
        {
            // The number is queried without its country code. A null MSISDN is passed through as
            // null.
            var mnpOrder = await _subscriberService.QueryMNPOrder(portInRequest.MSISDN?.RemoveCountryCode());
            // The raw numeric status from the response is cast straight to MNPStatus, so only
            // values that match the enum take the Completed, Cancelled or Rejected branches.
            var mnpStatus = (MNPStatus)mnpOrder.MNPOrderInfo.MNPStatus;
            portInRequest.MNPStatus = mnpStatus;
            if (mnpStatus == MNPStatus.Completed)
            {
                portInRequest.Status = NumberPortingStatus.Completed;
                // The follow-up steps share one try block. A failure is logged and swallowed, so
                // the request is still saved as Completed below. Steps after the failing one are
                // skipped; for example, if adding the ClientMsisdn throws, no contract email is
                // sent.
                try
                {
                    await _clientRepository.UpdateStatusAfterMNP(portInRequest.ClientId, ClientStatus.Active);
                    await _clientMsisdnRepository.Add(new ClientMsisdn
                    {
                        AddedDate = DateTime.UtcNow,
                        ClientId = portInRequest.ClientId,
                        PhoneNumber = portInRequest.MSISDN.RemoveCountryCode(),
                        SubscriberStatus = SubscriberStatus.Active
                    });
                    await _eContractService.SendContractEmail(language, orderId, clientAddressId, portInRequest.ClientId);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Exception occurred in MNP Order status for msisdn " + portInRequest.MSISDN + ": ");
                }
            }
            else if (mnpStatus == MNPStatus.Cancelled || mnpStatus == MNPStatus.Rejected)
            {
                portInRequest.Status = NumberPortingStatus.Rejected;
            }
            else
            {
                // Any other status queues this same method with the same arguments after
                // MNPCheckInterval. Hangfire serializes these arguments, so the next pass works on
                // a stored copy of the request. No retry limit is kept here, and polling stops
                // only on a completed, cancelled or rejected status.
                BackgroundJob.Schedule(() => CheckMNPOrderStatus(portInRequest, orderId, clientAddressId, language), GlobalVariables.Huawei.MNPCheckInterval);
            }
            // Saved on every pass, including the rescheduling ones, so the stored MNPStatus always
            // reflects the latest query.
            await _portabilityRepository.Update(portInRequest);
        }

        /// <summary>
        /// ServiceLanguage.Default selects the English text with FirstName, and any other language
        /// selects the Arabic text with FirstNameAR. The message is sent to the client's phone in
        /// national format, and only when SMS sending is enabled.
        /// </summary>
        private async Task NotifyOnSuccessfullPortInSubmit(Client client, OtoOrder order, ServiceLanguage language)
        {
            var message = language == ServiceLanguage.Default
                ? "Dear " + client.FirstName + ", Your Nimbus Connect number " + order.MSISDN + " was successfully activated. You can now start benefitting from Nimbus Connect services and use the app to check your balance and manage your services."
                : "عزيزي " + client.FirstNameAR + "، تم تفعيل رقمك من نيمبس كونكت " + order.MSISDN + " بنجاح. يمكنك البدء. باستخدام خدماتنا. لا تنس استخدام التطبيق للتحقق من رصيدك وإدارة خدماتك.";
            if (GlobalVariables.General.SMSSendingEnable)
            {
                await _smsService.Send(client.PhoneNumber.ToSaudiNationalNumber(), message);
            }
        }

        /// <summary>
        /// Overwrites the client's identity fields with the person data. Tr-prefixed values go to
        /// the plain name fields and the others to the AR fields. A blank or missing birthdate
        /// becomes null. A non-blank one must be exactly yyyy-MM-dd, or ParseExact throws a
        /// FormatException. Gender is trimmed without a null check, so a null Gender throws.
        /// </summary>
        private void UpdateClientPersonalData(Client client, PersonResponseModel clientData)
        {
            client.BirthDate = string.IsNullOrEmpty(clientData.Birthdate?.Trim())
                ? (DateTime?)null
                : DateTime.ParseExact(clientData.Birthdate.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
            client.Gender = clientData.Gender.Trim().StringToEnum<Gender>();
            client.FirstName = clientData.TrFirst?.Trim();
            client.FirstNameAR = clientData.First?.Trim();
            client.LastName = clientData.TrFamily?.Trim();
            client.LastNameAR = clientData.Family?.Trim();
            client.FatherName = clientData.TrFather?.Trim();
            client.FatherNameAR = clientData.Father?.Trim();
            client.GrandFatherName = clientData.TrGrandfather?.Trim();
            client.GrandFatherNameAR = clientData.Grandfather?.Trim();
        }

        /// <summary>
        /// Overload that always marks the individual check complete; the two-argument version above
        /// can also clear it.
        /// </summary>
        private void SetIndividualCheck(OtoOrder order)
        {
            order.IndividualCheckComplete = true;
        }

        /// <summary>
        /// Returns null in every environment except production and preproduction, without calling
        /// Huawei.
        /// </summary>
        private async Task<string> GetHuaweiCustomerId(string nationalityId, Nationality nationality)
        {
            if (!GlobalVariables.General.IsProduction() && !GlobalVariables.General.IsPreproduction())
            {
                return null;
            }
            try
            {
                var customer = await _customerHuaweiService.QueryCustomerInformation(nationalityId, nationality);
                return customer.CustId.ToString();
            }
            catch (KSAException ex)
            {
                // The exception code is cast to the Huawei code enum. CustomerNotFound becomes
                // null, meaning no Huawei customer exists yet. Any other KSAException is rethrown
                // with its original stack, and other exception types are not caught.
                if ((KSAExceptionCode.Huawei)ex.Code == KSAExceptionCode.Huawei.CustomerNotFound)
                {
                    return null;
                }
                throw;
            }
        }

        /// <summary>
        /// Starts the polling chain without checking the status now. The first CheckMNPOrderStatus
        /// pass runs after MNPCheckInterval, with the order's id and address id kept for the
        /// contract email sent on completion.
        /// </summary>
        public async Task CheckMNPStatus(int? orderId, int clientId, ServiceLanguage language)
        {
            await _clientRepository.Find(clientId);
            // A null orderId falls back to the client's latest port-in order.
            var order = await _orderRepository.FindByIdOrGetLatestOrder(orderId, clientId, OrderType.PortIn);
            var portabilityRequest = await _portabilityRepository.GetLatestOrder(clientId);
            BackgroundJob.Schedule(() => CheckMNPOrderStatus(portabilityRequest, order.Id, order.ClientAddressId, language), GlobalVariables.Huawei.MNPCheckInterval);
        }
        public async Task<bool> IsNumberRequestedPortIn(string msisdn)
        {
            // The number is normalized to Saudi national format, the same form
            // SubmitPortInApplication stores, before the existence check.
            return await _portabilityRepository.PortingForNumberExists(msisdn.ToSaudiNationalNumber());
        }
        private async Task<IEnumerable<Nationality>> GetCachedNationalities()
        {
            string cacheKey = NATIONALITY_KEY;
            // When CachingEnableFreeCache is set, the entry is removed on every call, so
            // GetOrCreateAsync always reloads from the repository.
            if (GlobalVariables.General.CachingEnableFreeCache)
            {
                _memoryCache.Remove(cacheKey);
            }
            return await _memoryCache.GetOrCreateAsync(cacheKey, async entry =>
            {
                // The entry expires at whichever comes first: the absolute limit, or the sliding
                // window since its last read, both configured in days.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(GlobalVariables.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(GlobalVariables.General.cachingSlidingExpirationDays));
                return await _nationalityRepository.GetAll();
            });
        }

        /// <summary>
        /// Looks up the applied promo log for this order and code. If one exists, it adds a new
        /// Activated log that copies its amounts and validity, uses the given client id and fresh
        /// UTC timestamps, and schedules the activation SMS. If no log is found, nothing is
        /// written. The language and primaryPlan parameters are not read here.
        /// </summary>
        private async Task AddAppliedPromoLog(int orderId, string code,  int clientId, ServiceLanguage language, PrimaryPlan primaryPlan)
        {
            try
            {
                var Promolog = await _PromoLogService.GetAppliedPromoLogForOrder(orderId, code);

                if (Promolog != null)
                {
                    await _PromoLogRepository.Add(new AcquisitionPromoCodeLog
                    {
                        AddedDate = DateTime.UtcNow,
                        ModifiedDate = DateTime.UtcNow,
                        ClientId = clientId,
                        Msisdn = Promolog.Msisdn,
                        PromoCode = Promolog.PromoCode,
                        OfferId = Promolog.OfferId,
                        Price = Promolog.Price,
                        DiscountAmount = Promolog.DiscountAmount,
                        Status = AcquisitionPromoCodeStatus.Activated,
                        Validity = Promolog.Validity,
                        OrderId = Promolog.OrderId,
                        DiscountValidityMonths = Promolog.DiscountValidityMonths
                    });
                    _logger.LogInformation(
                        "[PromoCode] Status: Activated | Flow=MNP | Code={Code} | OrderId={OrderId} | Msisdn={Msisdn} | ClientId={ClientId} | DiscountAmount={DiscountAmount:F2}",
                        Promolog.PromoCode, Promolog.OrderId, Promolog.Msisdn, clientId, Promolog.DiscountAmount);
                    if (GlobalVariables.General.SMSSendingEnable)
                    {
                        // Hangfire resolves IPromoCodeService when the job runs five minutes
                        // later, so the SMS goes out after the log above has been stored.
                        BackgroundJob.Schedule<IPromoCodeService>(s => s.SendPromoCodeActivationSms(orderId, code), TimeSpan.FromMinutes(5));
                        _logger.LogInformation(
                            "[PromoCode] Scheduled delayed SMS (5m) | Flow=MNP | Code={Code} | OrderId={OrderId} | Msisdn={Msisdn}",
                            Promolog.PromoCode,  orderId, Promolog.Msisdn);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including one from scheduling the SMS, is replaced by a single
                // AddPromoLog error. The original exception is not attached, so its details reach
                // neither the caller nor the log.
                throw new KSAException(KSAExceptionCode.AcquisitionPromoCode.AddPromoLog);
            }
        }
    }
}
