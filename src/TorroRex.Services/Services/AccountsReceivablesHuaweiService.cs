/*
 * Reads a subscriber's balances and free units, deducts product prices, posts postpaid payments,
 * checks and performs balance transfers, and shares benefits between numbers, all through one
 * remote accounts-receivable SOAP endpoint. Every call goes through the inherited SendPostRequest,
 * using the envelope and request header built by the overrides near the end of the class. A
 * non-zero result code becomes a KSAException; for transfers, ValidateReturnCode turns known
 * description texts into specific error codes. Primary plans and free-unit settings are cached in
 * the memory cache under fixed keys, and are reloaded on every call when the free-cache setting is
 * on. MakeAdjustment takes the ClientAccountDetails type that GetClientAccountDetails builds.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Net.Http.Headers;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.AccountModels;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.API.Models.BenefitsSharing;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.ArServices;
using TorroRex.Entities.Database.Models.XMLResponses.ArServices;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Logging, settings, the memory cache, the service locator and SendPostRequest all come from
    /// BaseHuaweiService; this class only supplies endpoint-specific pieces and the business rules.
    /// </summary>
    public class AccountsReceivablesHuaweiService : BaseHuaweiService, IAccountsReceivablesHuaweiService
    {
        /// <summary>
        /// Used only to produce the MessageSeq of each request header.
        /// </summary>
        private readonly IRandomGeneratorService _rng;
        private readonly IGlobalSettingsService _globalSettingsService;
        private readonly IFreeUnitService _freeUnitService;
        private readonly IAccountHuaweiService _accountHuaweiService;
        private readonly IBalanceTransferRepository _balanceTransferRepository;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly ITransferDenominationRepository _transferDenominationRepository;
        private readonly ICustomerHuaweiService _customerHuaweiService;
        private readonly ISubscriberHuaweiService _subscriberHuaweiService;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly ISharedBenefitsHistoryRepository _benefitsHistoryRepository;
        private readonly ISmsService _smsService;
        private readonly IJuniorBlueLogRepository _juniorRepository;

        /// <summary>
        /// Any result code other than this one is treated as a failure by every call in the class.
        /// </summary>
        const int DEF_SUCCESS_RESULT_CODE = 0;
        /// <summary>
        /// ValidateReturnCode uses this code and TRANSFER_BALANCE_PARAMS_ERR together with the
        /// exact description strings below. If the remote wording changes at all, the case falls
        /// through to a generic RequestFailed.
        /// </summary>
        const int TRANSFER_BALANCE_VERIFICATION_ERR = 20000005;
        const int TRANSFER_BALANCE_PARAMS_ERR = 20000002;
        const string INSUFFICIENT_BALANCE_TRANSFER = "Service information verification error: The account balance is insufficient.";
        const string TRANSFER_BALANCE_EXCEEDED_MAX_AMOUNT_PER_TRANS = "Service information verification error: Transfer failed because the transfer amount has exceeded the maximum amount for a single transfer.";
        const string TRANSFER_BALANCE_EXCEEDED_MAX_AMOUNT_PER_DAY = "Service information verification error: Transfer failed because the transfer amount has exceeded the daily maximum.";
        const string INSUFFICIENT_REMAINING_BALANCE = "Service information verification error: Transfer failed because the balance is smaller than the minimum balance.";
        const string INSUFFICIENT_TRANSFEROR_BALANCE = "Parameter value range verification error: Insufficient transferable balance of the transferor.";
        /// <summary>
        /// Dependencies are pulled from the service provider instead of being injected as
        /// constructor parameters. GetRequiredService throws if the random generator is not
        /// registered.
        /// </summary>
        public AccountsReceivablesHuaweiService(IServiceProvider serviceProvider,
            IMemoryCache memoryCache,
            Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor) : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            _rng = serviceProvider.GetRequiredService<IRandomGeneratorService>();
            _globalSettingsService = serviceProvider.GetGlobalSettingsService();
            _freeUnitService = serviceProvider.GetFreeUnitService();
            _accountHuaweiService = serviceProvider.GetAccountHuaweiService();
            _balanceTransferRepository = serviceProvider.GetBalanceTransferRepository();
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _transferDenominationRepository = serviceProvider.GetTransferDenominationRepository();
            _customerHuaweiService = serviceProvider.GetCustomerHuaweiService();
            _subscriberHuaweiService = serviceProvider.GetSubscriberHuaweiService();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
            _benefitsHistoryRepository = serviceProvider.GetSharedBenefitsHistoryRepository();
            _smsService = serviceProvider.GetSmsService();
            _juniorRepository = serviceProvider.GetJuniorBlueLogRepository();
        }

        /// <summary>
        /// Decides whether the paying account can cover price, and with which unit. Example: a
        /// blue, non-junior plan with price 50 and 30 unused on the blue unit fails the blue check.
        /// It then tries the regular unit; if that has 60, the result is sufficient with
        /// isBlueBalance false. A null price for a product other than Gigagoins is never
        /// sufficient, because a lifted comparison with null yields false.
        /// </summary>
        public async Task<ClientAccountDetails> GetClientAccountDetails(string phoneNumber, decimal? price, AdjustmentProductType productType)
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
            {
                throw new KSAException(KSAExceptionCode.Client_Phone_Required);
            }

            AccountBalanceAndFreeUnitDTO? response = null;
            // The balance is queried for the number given first. A null reply stops the call
            // before any plan lookup.
            response = await _accountHuaweiService.QueryBalanceAndFreeUnit(phoneNumber);
            if (response == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.RequestFailed);
            }
            // The offering is looked up without the country code. If no offering is returned, the
            // OfferingId filter matches no plan and plan stays null.
            var purchasedPrimaryOffering = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(phoneNumber.RemoveCountryCode());

            var primaryPlans = await GetCachedPrimaryPlans();
            var plan = primaryPlans.Where(p => p.OfferingId == purchasedPrimaryOffering?.OfferingId).FirstOrDefault();

            // Only blue plans that are not junior plans may draw on the blue unit; junior plans
            // always start with this flag false.
            var isBlueBalance = false;
            if (plan != null && plan.IsBlue && !plan.IsJuniorPlan)
                isBlueBalance = true;


            bool isSufficientAmount = false;
            AccountFreeUnitDTO? freeUnit = null;
            // A junior number pays from its registered parent. The balance is re-queried for the
            // parent, and phoneNumber is replaced so the returned details point at the parent. A
            // junior with no log entry is rejected.
            if (plan != null && plan.IsJuniorPlan)
            {
                var juniorBlueLog = await _juniorRepository.GetByJuniorMsisdn(phoneNumber);
                if (juniorBlueLog == null)
                    throw new KSAException(KSAExceptionCode.PrireNo_Junior_Account_Not_Registered);

                response = await _accountHuaweiService.QueryBalanceAndFreeUnit(juniorBlueLog.ParentMsisdn);
                if (response == null)
                {
                    throw new KSAException(KSAExceptionCode.Huawei.RequestFailed);
                }
                phoneNumber = juniorBlueLog.ParentMsisdn;
            }


            // Free Gigagoins content is marked sufficient without checking any unit, but only
            // after the junior redirect, so the details still carry the parent's number.
            if (productType == AdjustmentProductType.Gigagoins && (price == null || price == 0))
            {
                isSufficientAmount = true;
                ClientAccountDetails accountdetails = new ClientAccountDetails(response, phoneNumber, isSufficientAmount, isBlueBalance);
                return accountdetails;
            }
            if (isBlueBalance)
            {
                freeUnit = response?.FreeUnit?.FirstOrDefault(fu => fu.TypeId == "C_10000176");
            }
            // The blue unit wins only when it alone covers the price; there is no splitting across
            // units.
            if (freeUnit is not null && freeUnit.UnusedAmount >= price)
            {
                isSufficientAmount = true;
                isBlueBalance = true;
            }
            else
            {
                // Fallback to the regular unit. The blue flag is cleared here whether or not this
                // unit is enough, so an insufficient result always reports the non-blue unit.
                freeUnit = response?.FreeUnit?.FirstOrDefault(fu => fu.TypeId == "C_60001");
                if (freeUnit is not null && freeUnit.UnusedAmount >= price)
                {
                    isSufficientAmount = true;
                }
                isBlueBalance = false;
            }

            return new ClientAccountDetails(response, phoneNumber, isSufficientAmount, isBlueBalance);
        }

        /// <summary>
        /// Sends amount to the remote side unchanged, with no unit conversion (unlike Adjustment).
        /// The balance type defaults to the main balance.
        /// </summary>
        public async Task<AdjustmentResultMsg> VATAdjustment(decimal amount, string phoneNumber, AdjustmentBalanceType adjustmentBalanceType = AdjustmentBalanceType.MainBalance)
        {
            _logger.LogTrace("Enter to VATAdjustment and  : {amount}", amount);
            var response = await SendPostRequest<Adjustment_Rsp, AdjustmentResultMsg>(Huawei.ArServicesContractName,
                     HuaweiMessageBuilder.AdjustmentMessage(new AdjustmentRequest()
                     {
                         Amount = amount,
                         PhoneNumber = phoneNumber,
                         AdjustmentBalanceType = adjustmentBalanceType

                     }));

            // The remote description is passed into the exception so callers can show why it
            // failed.
            if (response.ResultHeader.ResultCode != DEF_SUCCESS_RESULT_CODE)
            {
                throw new KSAException(KSAExceptionCode.Huawei.RequestFailed, response.ResultHeader.ResultDesc);
            }
            _logger.LogError("response=", response);     
            return response;
        }
        /// <summary>
        /// Deducts a product price from the account chosen by GetClientAccountDetails. Free
        /// Gigagoins content returns null without a remote call. Any other case needs a price: a
        /// null one throws InvalidOperationException at .Value.
        /// </summary>
        public async Task<AdjustmentDTO?> MakeAdjustment(ClientAccountDetails clientAccountDetails, decimal? price, AdjustmentProductType productType)
        {
            // Do nothing because the price is free content
            if (productType == AdjustmentProductType.Gigagoins && (price == null || price.Value == 0))
            {
                return null;
            }

            var adjustmentPrice = price!.Value;
            // A null total counts as 0, so any positive price then fails the balance check.
            var gigacoinAmount = clientAccountDetails.TotalGigacoinsAmount ?? 0;

            if (adjustmentPrice > gigacoinAmount)
            {
                throw new KSAException(KSAExceptionCode.Huawei_Balance_Not_Enough);
            }

            AdjustmentDTO? adjustmentDTO = null;
            // A zero or negative price passes the balance check but sends nothing, and null is
            // returned.
            if (adjustmentPrice > 0)
            {
                // Always the bonus balance. IsBlueGigaCoin only decides which unit's Division
                // GetBalanceDivision uses to convert the amount.
                adjustmentDTO = await Adjustment(new AdjustmentRequest()
                {
                    PhoneNumber = clientAccountDetails.PhoneNumber,
                    AdjustmentBalanceType = AdjustmentBalanceType.BonusBalance,
                    Amount = (decimal)adjustmentPrice,
                    IsBlueGigagoins = clientAccountDetails.IsBlueGigaCoin
                });
            }

            return adjustmentDTO;
        }
        /// <summary>
        /// Posts a postpaid payment. The price is converted from currency into remote points with
        /// the global conversion factor, and the same settings are passed to the DTO for the
        /// reverse view.
        /// </summary>
        public async Task<PostpaidPaymentDTO> MakePayment(decimal priceSAR, string accountKey, PaymentPayType paymentType)
        {
            if (string.IsNullOrEmpty(accountKey))
            {
                throw new KSAException(KSAExceptionCode.Client_Account_Key_Required);
            }

            var globalSettings = await _globalSettingsService.GetSettings();

            var price = priceSAR.ConvertToHuaweiPrice(
                globalSettings[SettingsType.Huawei_Sar_To_Huawei_Point_Conversion_Factor]);

            var response = await SendPostRequest<Payment_Rsp, PaymentResultMsg>(Huawei.ArServicesContractName,
                HuaweiMessageBuilder.PaymentMessage(price, accountKey, paymentType));

            if (response.ResultHeader.ResultCode != DEF_SUCCESS_RESULT_CODE)
            {
                throw new KSAException(KSAExceptionCode.Huawei.RequestFailed, response.ResultHeader.ResultDesc);
            }

            return new PostpaidPaymentDTO(response, globalSettings);
        }

        /// <summary>
        /// Rejects a transfer before it is sent. The checks run in this order: same number on both
        /// sides, a transferor number starting with 8, transferee lookup, postpaid to postpaid,
        /// transferee data, multi-SIM or guest plan, and then, only when a denomination is given,
        /// the balance rule.
        /// </summary>
        public async Task ValidateBalanceTransfer(string transferorMsisdn, TransferBalanceRequest request)
        {
            if (transferorMsisdn.RemoveCountryCode() == request.TransfereeMsisdn.RemoveCountryCode())
                throw new KSAException(KSAExceptionCode.BalanceTransfer_Transferor_Same_As_Transferee);
            // Numbers are compared without the country code. ElementAtOrDefault returns the
            // default char for an empty string, so an empty number does not trip this check.
            if(transferorMsisdn.RemoveCountryCode().ElementAtOrDefault(0) == '8')
                throw new KSAException(KSAExceptionCode.BalanceTransfer_Transferor_Kids_Plan);
            Entities.Database.Models.SubscriberServices.QuerySubAllInfoRspMsg subsciberInfo = null;
            try
            {
                // Only basic info is requested; the primary offering is all that is read from it
                // below.
                subsciberInfo = await _subscriberHuaweiService.QuerySubscriberAllInfo(new QuerySubscriberAllInformationRequest
                {
                    PhoneNumber = request.TransfereeMsisdn,
                    IsBasicInfoOnly = true
                });
                _logger.LogInformation(@$"@ValidateBalanceTransfer Found transferee info, with offeringId: {subsciberInfo?.Subscriber?.PrimaryOffering?.OfferingId?.OfferingId}");
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while validating a transferee for balance transfer process", ex);
                throw new KSAException(KSAExceptionCode.Huawei_Transferee_Customer_Not_Found);
            }
            var transferorPurchasedPrimaryPlan = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(transferorMsisdn.RemoveCountryCode());
            var primaryPlans = await GetCachedPrimaryPlans();
            var transferorPlan = primaryPlans.Where(p => p.OfferingId == transferorPurchasedPrimaryPlan?.OfferingId).FirstOrDefault();

            // A transferor with no matching plan gets Unknown, which never equals PostPaid, so the
            // postpaid-to-postpaid check cannot block them.
            var paymentType = GetPaymentType(transferorPlan);


            primaryPlans = await GetCachedPrimaryPlans();
            // The transferee's offering id is compared as a string through ToString, while the
            // transferor's comes straight from the offering query.
            var transfereePlan = primaryPlans.Where(p => p.OfferingId == subsciberInfo?.Subscriber?.PrimaryOffering?.OfferingId?.OfferingId.ToString()).FirstOrDefault();
            _logger.LogInformation(@$"@ValidateBalanceTransfer Found cached primary plan of transferee with id: {transfereePlan?.Id}");
            if (GetPaymentType(transfereePlan) == PaymentType.PostPaid && paymentType == PaymentType.PostPaid)
            {
                // cannot transfer from postpaid to other postpaid
                throw new KSAException(KSAExceptionCode.BalanceTransfer_Transferee_PostPaid_Plan);
            }
            // An unknown transferee plan skips the data, multi-SIM and guest checks entirely.
            if(transfereePlan != null)
            {
                _logger.LogInformation($"@ValidateBalanceTransfer checking primary plan of transferee with id: {transfereePlan?.Id} is it data or guest plan");
                if (transfereePlan.IsDataPlan || transfereePlan.IsMultiSimPlan)
                {
                    throw new KSAException(KSAExceptionCode.BalanceTransfer_Transferee_Data_Plan);
                }
                if(transfereePlan.IsGuestPlan)
                {
                    throw new KSAException(KSAExceptionCode.BalanceTransfer_Transferee_Guest_Plan);
                }
            }

            // Balance rule: what remains after the denomination and the configured fee must be at
            // least half of the current total. Example: a total of 100 with a fee of 5 allows a
            // denomination of 40 (55 ≥ 50) but rejects 50 (45 < 50).
            if (request.TransferDenominationId != null)
            {

                var denominationDb = await _transferDenominationRepository.Find(request.TransferDenominationId.Value);
                if (denominationDb == null)
                {
                    throw new KSAException(KSAExceptionCode.TransferDenomination_Unkown);
                }
                var accountDetails = await _accountHuaweiService.QueryClientBalanceDetails(transferorMsisdn.RemoveCountryCode());
                // Missing balance details count as 0, so any positive denomination then fails the
                // rule.
                var totalBalance = accountDetails?.TotalAmount ?? 0;
                var calculatedBalance = totalBalance - (denominationDb.Denomination + _settings.BalanceTransfer.TransferFees);
                var availableCalculatedBalance = totalBalance / new Decimal(2);
                if(calculatedBalance < availableCalculatedBalance)
                {
                    throw new KSAException(KSAExceptionCode.BalanceTransfer_InsufficientBalance);
                }
            }
        }

        /// <summary>
        /// Maps a plan to the payment type used by the transfer checks. Hybrid plans count as
        /// prepaid whatever their stored type, and a null plan gives Unknown.
        /// </summary>
        public PaymentType GetPaymentType(PrimaryPlan primaryPlan)
        {
            if (primaryPlan == null)
            {
                return PaymentType.Unknown;
            }
            else if (primaryPlan.PaymentType == PaymentType.PrePaid && !primaryPlan.IsHybrid)
            {
                return PaymentType.PrePaid;
            }
            else if (primaryPlan.PaymentType == PaymentType.PostPaid && !primaryPlan.IsHybrid)
            {
                return PaymentType.PostPaid;
            }
            else if (primaryPlan.IsHybrid)
            {
                return PaymentType.PrePaid;
            }
            // Reached only for a non-hybrid plan whose stored type is neither prepaid nor
            // postpaid.
            return PaymentType.Unknown;
        }
        /// <summary>
        /// Performs a transfer of a stored denomination. The request's transferee number is
        /// stripped of its country code in place, so the caller's object changes too. The
        /// transferee need not be a registered client; then the history row gets a null client id.
        /// TransferDenominationId must be set, because it is cast to int.
        /// </summary>
        public async Task TransferBalance(TransferBalanceRequest request, int clientId)
        {

            request.TransfereeMsisdn = request.TransfereeMsisdn.RemoveCountryCode();

            var transferor = await _clientMsisdnRepository.Get(clientId);
            if (transferor == null)
            {
                throw new KSAException(KSAExceptionCode.Client_Not_Found);
            }
            var transferee = await _clientMsisdnRepository.GetByBrireroNumber(request.TransfereeMsisdn);

            TransferBalanceResultMsg? response;
            var denominationDb = await _transferDenominationRepository.Find((int)request.TransferDenominationId);
            if (denominationDb == null)
            {
                throw new KSAException(KSAExceptionCode.TransferDenomination_Unkown);
            }
            // The private overload converts the denomination into remote points before sending.
            response = await TransferBalance(transferor.PhoneNumber, request.TransfereeMsisdn, denominationDb.Denomination);
            if (response.ResultHeader.ResultCode != DEF_SUCCESS_RESULT_CODE)
            {
                _logger.LogError($"Failed to transfer balance from {transferor.PhoneNumber} to {request.TransfereeMsisdn}");
                // ValidateReturnCode throws for every non-zero code, so execution only reaches the
                // history insert after a successful transfer.
                ValidateReturnCode(response?.ResultHeader);
            }

            await _balanceTransferRepository.Add(new BalanceTransfer(
                transferor.ClientId,
                transferor.PhoneNumber,
                transferee?.ClientId,
                request.TransfereeMsisdn,
                denominationDb.Denomination,
                0));
        }

        /// <summary>
        /// One shared entry for all callers. Its lifetime is bounded both by the absolute and the
        /// sliding day counts from settings.
        /// </summary>
        const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            string cacheKey = CLIENT_PRIMARY_PLANS_KEY;

            // With the free-cache flag on, the entry is dropped first, so GetOrCreateAsync reloads
            // from the repository on every call.
            if (_settings.General.CachingEnableFreeCache)
            {
                _memoryCache.Remove(cacheKey);
            }
            return await _memoryCache.GetOrCreateAsync(cacheKey, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_settings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_settings.General.cachingSlidingExpirationDays));
                return await _primaryPlanRepository.GetAll();
            });
        }

        /// <summary>
        /// Shares each requested benefit in list order. The config maps the benefit to a free-unit
        /// type, and the count is multiplied by that unit's Division (1 when no setting matches).
        /// Example: 2 with Division 1024 sends 2048. A failure midway throws after earlier benefits
        /// were already transferred and recorded. The SMS goes out only after all succeed, and an
        /// empty list sends nothing.
        /// </summary>
        public async Task TransferBenefit(ShareRequest request,
            ClientMsisdn transferor,
            SharedBenefitsConfiguration config,
            string offeringId,
            ServiceLanguage language)
        {

            var settings = (await GetCachedFreeUnitSettings()).Items;
            request.TransfereeMsisdn = request.TransfereeMsisdn.RemoveCountryCode();

            TransferBalanceResultMsg? response = null;

            if (request.Benefits.Any())
            {
                var unitsText = new List<string>();
                foreach (BenefitDto item in request.Benefits)
                {
                    // Unknown benefit types throw InvalidRequest inside GetBenefitType. A blank
                    // config entry for a known type throws Sharing_Benefit_Not_Found instead.
                    var benefit = GetBenefitType(config, (SharedBenefitsType)item.BenefitType);
                    var currentSettings = settings.Where(s => s.TypeId == benefit).FirstOrDefault();
                    long division = currentSettings is null ? 1 : currentSettings.Division;
                    if (!string.IsNullOrWhiteSpace(benefit))
                        response = await TransferBenefit(transferor.PhoneNumber, request.TransfereeMsisdn, benefit, item.SharedCount * division);
                    else
                       throw new KSAException(KSAExceptionCode.Sharing_Benefit_Not_Found);
                    if (response.ResultHeader.ResultCode != DEF_SUCCESS_RESULT_CODE)
                    {
                        _logger.LogError($"Failed to transfer benefit from {transferor.PhoneNumber} to {request.TransfereeMsisdn}");
                        ValidateReturnCode(response?.ResultHeader);
                    }

                    // History stores the count as the user entered it, not the multiplied amount
                    // sent to the remote side.
                    await _benefitsHistoryRepository.Add(new SharedBenefitsHistory(
                        transferor.ClientId,
                        (SharedBenefitsType)item.BenefitType,
                        item.SharedCount,
                        request.TransfereeNickName,
                        request.TransfereeMsisdn,
                        offeringId)
                        );

                    // Each entry ends with a space, which the SMS templates rely on because they
                    // put no space after the units text.
                    unitsText.Add(item.SharedCount.ToString() + " " + GetUnit((SharedBenefitsType)item.BenefitType, language) + " ");
                }

                // Arabic messages are joined with the Arabic comma.
                var builder = language == ServiceLanguage.English ? string.Join(',', unitsText) : string.Join('،', unitsText);

                await SendMessage(transferor.PhoneNumber, request.TransfereeMsisdn, builder, language);

            }
        }

        /// <summary>
        /// The message is always built and traced, but it is only sent when SMS sending is enabled
        /// in settings. The recipient is the transferee; the transferor's number appears in the
        /// text.
        /// </summary>
        private async Task SendMessage(string phoneNumber, string transfereeMsisdn, string unitsText, ServiceLanguage language)
        {
            var message = language == ServiceLanguage.English
                ? $"{unitsText}have been shared with you through the number {phoneNumber}"
                : $"تم مشاركة {unitsText}من خلال رقم {phoneNumber}";

            _logger.LogTrace("Will send benefit share sms {message}", message);

            if (_settings.General.SMSSendingEnable)
            {
                await _smsService.Send(
                    transfereeMsisdn.ToSaudiNationalNumber(),
                    message);
            }
        }


        /// <summary>
        /// Any type other than SMS, LocalMinute or SocialMedia is worded as plain data.
        /// </summary>
        private static string GetUnit(SharedBenefitsType benefitsType, ServiceLanguage language)
        {
            if (benefitsType == SharedBenefitsType.SMS)
            {
                return language == ServiceLanguage.English ? "SMS" : "رسالة";
            }
            else if (benefitsType == SharedBenefitsType.LocalMinute)
            {
                return language == ServiceLanguage.English ? "Minutes" : "دقيقة";
            }
            else if (benefitsType == SharedBenefitsType.SocialMedia)
            {
                return language == ServiceLanguage.English ? "Giga byte social media" : "جيجا بايت تواصل اجتماعى";
            }
            else
                return language == ServiceLanguage.English ? "Giga byte" : "جيجا بايت";
        }
        /// <summary>
        /// Returns the configured free-unit type for a benefit. The returned value may be null or
        /// blank, which the caller checks.
        /// </summary>
        private static string GetBenefitType(SharedBenefitsConfiguration config, SharedBenefitsType benefitType)
        {
            if (benefitType == SharedBenefitsType.SocialMedia)
            {
                return config.SocialMedia;
            }
            else if (benefitType == SharedBenefitsType.Data)
            {
                return config.Data;
            }
            else if (benefitType == SharedBenefitsType.LocalMinute)
            {
                return config.LocalMinute;
            }
            else if (benefitType == SharedBenefitsType.SMS)
            {
                return config.SMS;
            }
            else
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);
        }
        protected override void ModifyHttpClient(HttpClient client)
        {
            // Every relative request from this service resolves against the configured AR services
            // address.
            client.BaseAddress = new Uri(_settings.Huawei.ArServicesURL);
        }
        /// <summary>
        /// Wraps a message in a SOAP 1.1 envelope declaring the ars, cbs and arc prefixes. The
        /// header below uses cbs, and any message placed inside may only use these declared
        /// prefixes.
        /// </summary>
        public override string ConstructEnvelopeBody(string xmlMessage)
        {
            return @$"<soapenv:Envelope 
            xmlns:soapenv=""http://schemas.xmlsoap.org/soap/envelope/"" 
            xmlns:ars=""http://www.huawei.com/bme/cbsinterface/arservices"" 
            xmlns:cbs=""http://www.huawei.com/bme/cbsinterface/cbscommon""
            xmlns:arc=""http://cbs.huawei.com/ar/wsservice/arcommon"">
                    <soapenv:Header/>
                    <soapenv:Body>
                        {xmlMessage}
                    </soapenv:Body>
        </soapenv:Envelope>";
        }

        /// <summary>
        /// Each request gets a fresh random MessageSeq. The version, login code, password, operator
        /// and channel come from settings, and the time type from the caller.
        /// </summary>
        protected override async Task<string> ConstructRequestHeader(string timeType, bool isRequestedFromQueryAvailableNumbers = false)
        {
            var version = _settings.Huawei.Version;
            var msgSeq = await _rng.RandomId();


            return $@"<RequestHeader>
                <cbs:Version>{version}</cbs:Version>
                <cbs:MessageSeq>{msgSeq}</cbs:MessageSeq>
                <cbs:AccessSecurity> 
                    <cbs:LoginSystemCode>{_settings.Huawei.AccessUser}</cbs:LoginSystemCode> 
                    <cbs:Password>{_settings.Huawei.AccessPassword}</cbs:Password> 
                </cbs:AccessSecurity>
                <cbs:OperatorInfo>
                    <cbs:OperatorID>{_settings.Huawei.PartnerId}</cbs:OperatorID>
                    <cbs:ChannelID>{_settings.Huawei.Channel}</cbs:ChannelID>
                </cbs:OperatorInfo>
                <cbs:TimeFormat>
                    <cbs:TimeType>{timeType}</cbs:TimeType>
                </cbs:TimeFormat>
            </RequestHeader>";
        }
        /// <summary>
        /// Maps a failed result header to a KSAException; it returns normally only for the success
        /// code. A null header also counts as failed, because its null ResultCode differs from 0.
        /// </summary>
        protected void ValidateReturnCode(Entities.Database.Models.XMLResponses.Common.ResultHeader response)
        {
            if (response?.ResultCode != DEF_SUCCESS_RESULT_CODE)
            {
                _logger.LogError("Unsuccessfull Huawei service response. Code: {code} Message: {message}",
                    response?.ResultCode, response?.ResultDesc);

                if (response?.ResultCode == TRANSFER_BALANCE_VERIFICATION_ERR)
                {
                    switch (response.ResultDesc)
                    {
                        case INSUFFICIENT_BALANCE_TRANSFER:
                            throw new KSAException(KSAExceptionCode.BalanceTransfer_InsufficientBalance);
                        case INSUFFICIENT_REMAINING_BALANCE:
                            throw new KSAException(KSAExceptionCode.BalanceTransfer_InsufficientBalance);
                        case TRANSFER_BALANCE_EXCEEDED_MAX_AMOUNT_PER_TRANS:
                            throw new KSAException(KSAExceptionCode.BalanceTransfer_EXCEED_MAX_BALANCE_TRANSFER);
                        case TRANSFER_BALANCE_EXCEEDED_MAX_AMOUNT_PER_DAY:
                            throw new KSAException(KSAExceptionCode.BalanceTransfer_EXCEED_MAX_BALANCE_TRANSFER_DAILY);
                        default:
                            throw new KSAException(KSAExceptionCode.Huawei.RequestFailed, response.ResultDesc);
                    }
                }
                else if (response.ResultCode == TRANSFER_BALANCE_PARAMS_ERR)
                {
                    // Under the parameter error code only this description means insufficient
                    // balance; any other text is reported generically.
                    if (response.ResultDesc == INSUFFICIENT_TRANSFEROR_BALANCE)
                    {
                        throw new KSAException(KSAExceptionCode.BalanceTransfer_InsufficientBalance);
                    }
                    else
                        throw new KSAException(KSAExceptionCode.Huawei.RequestFailed, response.ResultDesc);
                }

                throw new KSAException(KSAExceptionCode.Huawei.RequestFailed, response.ResultDesc); ;
            }
        }
        /// <summary>
        /// Cache key for the free-unit settings that TransferBenefit uses for divisions.
        /// </summary>
        const string ACCOUNT_FREE_UNIT_KEY = "Account:account-free-unit-all";
        /// <summary>
        /// Converts the amount in the request itself (the caller's object is changed) using the
        /// division of the chosen unit, then sends a single adjustment. A non-zero result throws
        /// with the remote description.
        /// </summary>
        private async Task<AdjustmentDTO?> Adjustment(AdjustmentRequest request)
        {

            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.GC_Convert_Medium_Unknown);
            }
            var adjustmentType = await GetBalanceDivision(request.AdjustmentBalanceType, request.IsBlueGigagoins);
            request.Amount = request.Amount.ConvertToHuaweiPrice(adjustmentType);
            var response = await SendPostRequest<Adjustment_Rsp, AdjustmentResultMsg>(Huawei.ArServicesContractName,
                    HuaweiMessageBuilder.AdjustmentMessage(request));

            if (response.ResultHeader.ResultCode != DEF_SUCCESS_RESULT_CODE)
            {
                throw new KSAException(KSAExceptionCode.Huawei.RequestFailed, response.ResultHeader.ResultDesc);
            }
            return new AdjustmentDTO(response);
        }

        /// <summary>
        /// Only the bonus balance is supported; any other type throws InvalidRequest. The unit's
        /// Division is returned as a string for ConvertToHuaweiPrice and is read directly from the
        /// free-unit service rather than from the cache.
        /// </summary>
        private async Task<string> GetBalanceDivision(AdjustmentBalanceType adjustmentBalanceType, bool isBlueGigagoins)
        {
            if (adjustmentBalanceType == AdjustmentBalanceType.BonusBalance)
            {
                BaseListResponse<FreeUnitView> settings = await _freeUnitService.GetAll();

                return isBlueGigagoins ?
                    settings.Items.FirstOrDefault(fu => fu.TypeId == "C_10000176")!.Division.ToString()
                    : settings.Items.FirstOrDefault(fu => fu.TypeId == "C_60001")!.Division.ToString();
            }
            throw new KSAException(KSAExceptionCode.General.InvalidRequest,
                string.Format("Adjustment not configured for {0} type", adjustmentBalanceType));
        }

        /// <summary>
        /// Same caching pattern as GetCachedPrimaryPlans, but for free-unit settings under their
        /// own key.
        /// </summary>
        private async Task<BaseListResponse<FreeUnitView>> GetCachedFreeUnitSettings()
        {
            string cacheKey = ACCOUNT_FREE_UNIT_KEY;

            if (_settings.General.CachingEnableFreeCache)
            {
                _memoryCache.Remove(cacheKey);
            }
            return await _memoryCache.GetOrCreateAsync(cacheKey, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_settings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_settings.General.cachingSlidingExpirationDays));
                return await _freeUnitService.GetAll();
            });
        }

        /// <summary>
        /// Converts the currency amount into remote points with the global factor and strips
        /// country codes from both numbers before building the transfer message.
        /// </summary>
        private async Task<TransferBalanceResultMsg> TransferBalance(string transferorMsisdn,
            string transfereeMsisdn, decimal amount)
        {
            var globalSettings = await _globalSettingsService.GetSettings();
            amount = amount.ConvertToHuaweiPrice(
                globalSettings[SettingsType.Huawei_Sar_To_Huawei_Point_Conversion_Factor]);
            return await SendPostRequest<TransferBalance_Rsp, TransferBalanceResultMsg>(Huawei.ArServicesContractName,
                HuaweiMessageBuilder.TransferBalanceMessage(
                    transferorMsisdn.RemoveCountryCode(),
                    transfereeMsisdn.RemoveCountryCode(),
                    amount));
        }

        /// <summary>
        /// Numbers and amount are sent as given. The public TransferBenefit has already stripped
        /// the transferee's country code and multiplied the amount by the unit division.
        /// </summary>
        private async Task<TransferBalanceResultMsg> TransferBenefit(string transferorMsisdn,
            string TransfereeMsisdn, string freeUnitType, long amount)
        {
            return await SendPostRequest<TransferBalance_Rsp, TransferBalanceResultMsg>(Huawei.ArServicesContractName,
                HuaweiMessageBuilder.TransferBenefitMessage(
                    transferorMsisdn,
                    TransfereeMsisdn,
                    freeUnitType,
                    amount));
        }

        // The open bills of a number: all their amounts, the latest bill, and what is still due.
        public async Task<(decimal TotalNetAmount, decimal BillAmount, decimal DueAmount)> QueryTotalNetAmount(string msisdn)
        {
            // Only postpaid bill history is asked for. A null result leaves an empty list, giving
            // (0, 0, 0). Example: pending bills of 100 (40 open) and 70 (70 open), with the 70
            // bill newest, give (170, 70, 110).
            var bills = await _services.GetBillingHuaweiService().QueryBillHistory(new QueryInvoiceRequest { PhoneNumber = msisdn.RemoveCountryCode(), PaymentType = PaymentType.PostPaid });
            var pending = bills?.PendingBills ?? new List<Entities.API.Models.SimUsageModels.InvoiceInfoDTO>();
            var latest = pending.OrderByDescending(b => b.GenerateDate).FirstOrDefault();
            return (pending.Sum(b => b.InvoiceAmount), latest?.InvoiceAmount ?? 0, pending.Sum(b => b.OpenAmount));
        }
    }
}
