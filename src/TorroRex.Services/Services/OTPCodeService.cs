/*
 * Issues and checks one-time codes delivered by email or SMS. A code comes from the random
 * generator and is saved as an OTPCode record keyed by email or phone number. It is then sent
 * through an email strategy or the SMS service, with text chosen by the request's action type and,
 * for registrations, micro promotions and auto-payments, enriched with plan, offer or
 * recurring-payment details. ValidateConfirmationCode later finds the record by the same key and
 * enforces a one-minute lifetime and a shrinking retry count, so a send must precede validation.
 * Primary and secondary plan lists are shared through IMemoryCache under fixed keys.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.BenefitsSharing;
using TorroRex.Entities.API.Models.Generic;
using TorroRex.Entities.API.Models.ITGModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.Plan;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Strategies.Email;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.PromoOffersModels;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Relies on BaseService for _appSettings and _memoryCache, which decide environment bypass
    /// codes, SMS switching and plan caching below.
    /// </summary>
    public class OTPCodeService : BaseService, IOTPCodeService
    {
        private readonly IOTPCodeRepository _otpCodeRepository;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly ISecondaryPlanRepository _secondaryPlanRepository;
        private readonly IRandomGeneratorService _randomGeneratorService;
        private readonly ISmsService _smsService;
        private readonly IEmailSendingStrategy<Entities.API.Models.EmailModels.ForgotPasswordEmailData> _forgotPasswordEmailStrategy;
        private readonly IEmailSendingStrategy<Entities.API.Models.EmailModels.EmailVerificationData> _emailVerificationStrategy;
        private readonly ILogger<OTPCodeService> _logger;
        private readonly IOtoOrderRepository _otoOrderRepository;
        private readonly ICustomerHuaweiService _customerHuaweiService;
        /// <summary>
        /// Offering ids whose secondary plans get their two comment fields appended to the plan
        /// name in registration SMS text; other offerings get no comment suffix.
        /// </summary>
        private readonly List<string> OFFERING_IDS_WITH_COMMENTS = new List<string> { "1719902953", "719904626", "1010497015", "1019908956", "919909001", "1619909051", "119909095" };
        /// <summary>
        /// Cache key for the full primary plan list, read by both GetPlanDetails and GetPriceText.
        /// </summary>
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";
        /// <summary>
        /// Reserved number: SendPhoneConfirmationCode sends and stores nothing for it, and
        /// ValidateConfirmationCode accepts the fixed code below for it without any stored record.
        /// </summary>
        private const string APPLE_USER_PHONE = "70000000";
        private const string APPLE_USER_CODE = "<APPLE_REVIEW_CODE>";
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly IRecurringPaymentRepository _recurringPaymentRepository;
        private readonly IITGService _iTGService;

        /// <summary>
        /// Every dependency is resolved once from the provider through extension getters;
        /// GetRequiredService throws if no logger is registered.
        /// </summary>
        public OTPCodeService(IServiceProvider services, IMemoryCache memoryCache) : base(services, memoryCache)
        {
            _otpCodeRepository = services.GetOTPCodeRepository();
            _offeringHuaweiService = services.GetOfferingHuaweiService();
            _primaryPlanRepository = services.GetPrimaryPlanRepository();
            _secondaryPlanRepository = services.GetSecondaryPlanRepository();
            _randomGeneratorService = services.GetRandomGeneratorService();
            _smsService = services.GetSmsService();
            _forgotPasswordEmailStrategy = services.GetForgotPasswordEmailStrategy();
            _emailVerificationStrategy = services.GetEmailVerifictionStrategy();
            _logger = services.GetRequiredService<ILogger<OTPCodeService>>();
            _otoOrderRepository = services.GetOtoOrderRepository();
            _customerHuaweiService = services.GetCustomerHuaweiService();
            _clientMsisdnRepository = services.GetClientMsisdnRepository();
            _recurringPaymentRepository = services.GetRecurringPaymentRepository();
            _iTGService = services.GetITGService();
            _promoRepository = services.GetPromotionRepository();
            _clientRepository = services.GetClientRepository();
        }

        /// <summary>
        /// The record is stored under the email argument, but the mail goes to the client's
        /// communication email when one is set. The client object passed in is modified, because
        /// its Email is overwritten before sending.
        /// </summary>
        public async Task SendEmailConfirmationCode(ServiceLanguage language, string email, Client client)
        {
            var confirmationCode = await GenerateOTP();
            await _otpCodeRepository.Add(new OTPCode(email, confirmationCode, OTPType.Email));
            client.Email = !string.IsNullOrWhiteSpace(client.CommunicationEmail) ? client.CommunicationEmail : client.Email;
            await _forgotPasswordEmailStrategy.Send(language, new Entities.API.Models.EmailModels.ForgotPasswordEmailData
            {
                Client = client,
                OTPCode = confirmationCode
            });
        }

        /// <summary>
        /// Used when no client exists yet, so a throwaway Client carrying only the email is built
        /// for the verification template.
        /// </summary>
        public async Task SendEmailVerificationCode(ServiceLanguage language, string email)
        {
            var confirmationCode = await GenerateOTP();
            await _otpCodeRepository.Add(new OTPCode(email, confirmationCode, OTPType.Email));
            var client = new Client
            {
                Email = email,
                CommunicationEmail = email
            };
            await _emailVerificationStrategy.Send(language, new Entities.API.Models.EmailModels.EmailVerificationData
            {
                Client = client,
                OTPCode = confirmationCode
            });
        }

        /// <summary>
        /// Flow: normalise and validate the number, optionally check that the line exists, draw a
        /// code, build action-specific text, then send the SMS and save the record. Errors in the
        /// plan, roaming and offer lookups are logged and never stop the send. For the reserved
        /// number the whole body is skipped.
        /// </summary>
        public async Task SendPhoneConfirmationCode(Entities.API.Models.Auth.Mobile.PhoneNumberMobile request, ServiceLanguage language)
        {
            _logger.LogTrace("Initiate send confirmation code");
            string otp;
            request.CleanUpInputs();
            request.ValidateNumber();
            // Number format is only checked for ordinary numbers; the reserved number bypasses
            // validation, sending and storage.
            if (request.PhoneNumber != APPLE_USER_PHONE)
            {
                if (!request.PhoneNumber.IsValidPhoneNumber())
                {
                    throw new KSAException(KSAExceptionCode.Client.InvalidMobileNumber);
                }
                // Login for a number with neither a SIM order nor a client msisdn record falls
                // back to a customer query. Its result is discarded, so only its side effects or
                // any exception it throws affect the flow.
                if (request.ActionType == ActionType.Login &&
                    await _otoOrderRepository.GetSimOrderByPhoneNumber(request.PhoneNumber.RemoveCountryCode()) is null &&
                    await _clientMsisdnRepository.GetByBrireroNumber(request.PhoneNumber.RemoveCountryCode()) is null)
                {
                    _logger.LogTrace("User is not exist in the system - checking in Huawei.");
                    await _customerHuaweiService.QueryCustomerInformation(request.PhoneNumber.RemoveCountryCode());
                }
                otp = await GenerateOTP();
                _logger.LogTrace("OTP generated");

                OTPPlanDTO planDetails;
                // Only registrations carry plan details; every other action uses plain text that
                // does not read planDetails.
                if (request.ActionType == ActionType.Register)
                {
                    planDetails = await GetPlanDetails(request, language, request.PhoneNumber);
                }
                else
                {
                    planDetails = null;
                }
                _logger.LogTrace("Plan Subscribtion Details {planDetails} ", JsonSerializer.Serialize(planDetails));
                // A roaming URL replaces the plan URL only when the secondary plan is a roaming
                // plan; a failure here keeps the plan URL and is only logged.
                try
                {
                    if (planDetails is not null)
                    {
                        var roamingUrl = await GetRoamingPageURL(request, language);
                        planDetails.PlanUrl = !string.IsNullOrWhiteSpace(roamingUrl) ? roamingUrl : planDetails.PlanUrl;
                    }
                }
                catch (Exception roamingPageException)
                {
                    _logger.LogError(roamingPageException, "Error while getting the roaming plans URL to be sent into OTP SMS");
                }

                OfferForYou offerForYou = null;
                // On a lookup failure, or when no micro-promotion offer matches
                // SecondaryOfferingId, offerForYou stays null and the message falls back to the
                // plain code text.
                if (request.ActionType == ActionType.PurchaseMicroPromotion)
                {
                    try
                    {
                        var promo = await _iTGService.GetOffers(new GetOffersRequest { Msisdn = request.PhoneNumber.RemoveCountryCode() });
                        offerForYou = promo?.Offers?.Where(x => x.MappedCategory == OffersForYouCategory.MicroPromotion)?.FirstOrDefault(x => x?.Id == request.SecondaryOfferingId);
                    }
                    catch (Exception micro)
                    {
                        _logger.LogError(micro, "Error while getting micro plan to send OTP SMS");
                    }

                }

                // Picks the SMS text by action type and language. Register uses the richer plan
                // text only when planDetails is set, and AddAutoPayment awaits GetAutoPaymentSMS
                // inside its arm. Any unlisted action yields an empty string, which later
                // suppresses both the SMS and the stored record.
                var message = request.ActionType switch
                {
                    ActionType.ForgotPassword or ActionType.ChangePhoneNumber =>
                        language == ServiceLanguage.English ? $"Please use {otp} to verify your contact number ({request.PhoneNumber}) in order to be able to register your profile on the Skyline Connect app." :
                        $"يرجى استخدام {otp} للتحقق من رقم الاتصال الخاص بك {request.PhoneNumber} حتى تتمكن من تسجيل ملفك الشخصي على تطبيق سكاي لاين كونكت.",
                    ActionType.Login =>
                        language == ServiceLanguage.English ? $"Please use {otp} to log in to your account on the Skyline Connect app." :
                        $"يرجى استخدام {otp} لتسجيل الدخول إلى حسابك على تطبيق سكاي لاين كونكت.",
                    ActionType.Register =>
                        planDetails == null && language == ServiceLanguage.English ? $"{otp} is your confirmation code for Skyline Connect app." :
                        planDetails == null && language == ServiceLanguage.Arabic ? $"{otp} هو رمز الأمان الشخصي لتطبيق سكاي لاين كونكت" :
                        planDetails != null && language == ServiceLanguage.English ? $"Dear Skyline Connect Customer, \nPlease provide the authentication code {otp} to the Skyline Connect application to complete your subscription to: \n{planDetails.Name} \n{planDetails.Validity} \n{planDetails.Price} \n{planDetails.PlanUrl}" :
                        $"عزيزي عميل سكاي لاين كونكت، \nمن فضلك ادخل رمز الأمان الشخصي {otp} في تطبيق سكاي لاين كونكت لإستكمال الأشتراك في: \n{planDetails.Name} \n{planDetails.Validity} \n{planDetails.Price} \n{planDetails.PlanUrl}",
                    ActionType.RequestToBeAnAdd =>
                        language == ServiceLanguage.English ? $"Dear Skyline Connect Customer, \nPlease share the authentication code {otp} to the Skyline Connect number {request.PrimaryPhoneNumber} who is trying to add your line under their line." :
                        $"عزيزي عميل سكاي لاين كونكت، \n من فضلك شارك رمز الأمان الشخصي {otp} لعميل سكاي لاين كونكت  رقم {request.PrimaryPhoneNumber} لإكمال إضافة خطك كخط تابع له",
                    ActionType.TransferBalance =>
                        language == ServiceLanguage.English ? $"Please use {otp} to verify your contact number {request.PrimaryPhoneNumber} in order to be able to transfer {request.TransferredBalance}SAR to the number {request.TransfereePhoneNumber} through Skyline Connect app." : $"يرجى استخدام {otp} للتحقق من رقم الاتصال الخاص بك {request.PrimaryPhoneNumber} حتى تتمكن من تحويل مبلغ {request.TransferredBalance} لرقم {request.TransfereePhoneNumber} على تطبيق سكاي لاين كونكت",
                    ActionType.ShareBenefit =>
                        language == ServiceLanguage.English ? $"Dear Skyline Connect Customer, \nPlease provide the authentication code {otp} to the Skyline Connect application to confirm sharing ( {GetSharedBenefits(request.Benefits, language)} ) to the number {request.TransfereePhoneNumber} " :
                        $"عزيزي عميل سكاي لاين كونكت، \nمن فضلك ادخل رمز الأمان الشخصي {otp} في تطبيق سكاي لاين كونكت للتأكيد على مشاركة ( {GetSharedBenefits(request.Benefits, language)} ) لرقم الجوال {request.TransfereePhoneNumber}",
                    ActionType.ChangePaymentType =>
                        language == ServiceLanguage.English ? $"Dear Skyline Connect Customer, \nPlease provide the authentication code {otp} to the Skyline Connect application to complete changing Your Payment Type." :
                        $"عزيزي عميل سكاي لاين كونكت، \nمن فضلك ادخل رمز الأمان الشخصي {otp} في تطبيق سكاي لاين كونكت لإستكمال تغيير نوع الاشتراك الخاص بك",
                    ActionType.AddAutoPayment =>
                        await GetAutoPaymentSMS(request, language, otp),
                    ActionType.ListenToCall =>
                        language == ServiceLanguage.English ? $"Dear Skyline Connect Customer, \nPlease provide the authentication code {otp} to the Skyline Connect application to complete subscribe call screening." :
                        $"عزيزي عميل سكاي لاين كونكت، \nمن فضلك ادخل رمز الأمان الشخصي {otp} في تطبيق سكاي لاين كونكت لإستكمال المشاركة في حظر المكالمات الدولية الخاص بك",
                    ActionType.PurchaseMicroPromotion =>
                        language == ServiceLanguage.English &&
                        offerForYou is not null ? $"Dear Skyline Connect Customer, \nPlease provide the authentication code {otp} to the Skyline Connect application to complete your subscription to: \n{offerForYou.NameEn} \n{offerForYou.Benefits} \nThe benefits you will receive are according to your available balance." : language == ServiceLanguage.Arabic && offerForYou is not null ? $"عزيزي عميل سكاي لاين كونكت، \nمن فضلك ادخل رمز الأمان الشخصي {otp} في تطبيق سكاي لاين كونكت لإستكمال الأشتراك في: \n{offerForYou.NameAr} \n{offerForYou.BenefitsAr} \nالمزايا التي ستحصل عليها هي وفقا للرصيد المتاح لديك." : language == ServiceLanguage.English && offerForYou is null ? $"{otp} is your confirmation code for Skyline Connect app." : $"{otp} هو رمز الأمان الشخصي لتطبيق سكاي لاين كونكت",
					ActionType.Terminate =>
						language == ServiceLanguage.English ? $"Dear Skyline Connect Customer, \nPlease provide the authentication code {otp} to the Skyline Connect application to complete line termination ." :
						$"عزيزي عميل سكاي لاين كونكت، \nمن فضلك ادخل رمز الأمان الشخصي {otp} في تطبيق سكاي لاين كونكت لإستكمال عملية الغاء رقم الهاتف الخاص بك",
					 ActionType.ChangeStatus =>
						language == ServiceLanguage.English ? $"Dear Skyline Connect Customer, \nPlease provide the authentication code {otp} to the Skyline Connect application to complete temporary Suspension for your line." : $"عزيزي عميل سكاي لاين كونكت، \nمن فضلك ادخل رمز الأمان الشخصي {otp} في تطبيق سكاي لاين كونكت لإستكمال عملية الايقاف المؤقت للخط الخاص بك",
					 ActionType.TacTransfer =>
						language == ServiceLanguage.English ? $"Dear Skyline Connect Customer, \nPlease provide the authentication code {otp} to the Skyline Connect application to complete process." : $"عزيزي عميل سكاي لاين كونكت، \nمن فضلك ادخل رمز الأمان الشخصي {otp} في تطبيق سكاي لاين كونكت لإستكمال العملية ",
					ActionType.ReactivateNo =>
					language == ServiceLanguage.English ? $"{otp} is your confirmation code for Skyline Connect app." : $"{otp} هو رمز الأمان الشخصي لتطبيق سكاي لاين كونكت",
					_ => string.Empty
                };



                // Privacy notice appended to every non-empty message, in the same language as the
                // body.
                var OptMsg = language == ServiceLanguage.English ? "\nTo protect your personal data please do not share the OTP with others" : "\nلحماية بياناتك الشخصية يرجى عدم مشاركة رمز التحقق مع الآخرين";

                if (!string.IsNullOrEmpty(message))
                {
                    message += OptMsg;
                    _logger.LogTrace("Will send OTP sms");
                    // When SMS sending is disabled, the record is still saved below, so the code
                    // can be validated even though no SMS was delivered.
                    if (_appSettings.General.SMSSendingEnable)
                    {
                        await _smsService.Send(request.PhoneNumber.ToSaudiNationalNumber(), message);
                    }
                    _logger.LogTrace("Add OTP sms record to database");
                    // Saved after the send, so if Send throws no record is written and validation
                    // reports a missing record.
                    await _otpCodeRepository.Add(new OTPCode(request.PhoneNumber, otp, OTPType.SMS));
                }
                else
                {
                    // Reached only for action types without a text arm in the switch above.
                    _logger.LogWarning("Empty text generated for OTP. One of the parameters might be incorrect!");
                }


            }
        }


        /// <summary>
        /// Returns a language-specific roaming page link only when SecondaryOfferingId matches a
        /// cached secondary plan of type Roaming; in every other case it returns an empty string,
        /// which the caller treats as no override.
        /// </summary>
        private async Task<string> GetRoamingPageURL(Entities.API.Models.Auth.Mobile.PhoneNumberMobile request, ServiceLanguage language)
        {
            if (!string.IsNullOrEmpty(request.SecondaryOfferingId))
            {
                var allSecondaryPlans = await GetCachedSecondaryPlans();
                var secondaryPlan = allSecondaryPlans.Where(s => s.OfferingId == request.SecondaryOfferingId).FirstOrDefault();

                if (secondaryPlan is null)
                {
                    return string.Empty;
                }

                if (secondaryPlan.PlanType == PlanType.Roaming)
                {
                    return language == ServiceLanguage.Arabic ? "https://skylineconnect.example/ar/roaming" : "https://skylineconnect.example/en/roaming";
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds a comma-separated list of shared amounts with unit words. For example, 5 Minutes
        /// and 2 of an unlisted type in English give "5 Minute,2 Giga Byte," and then the final
        /// comma is cut. Any type other than Minutes, SMS or SocialMedia is worded as gigabytes.
        /// </summary>
        private static string GetSharedBenefits(List<BenefitDto> benefits, ServiceLanguage language)
        {


            StringBuilder sb = new StringBuilder();
            foreach (var item in benefits)
            {
                sb.Append(item.SharedCount);
                if (item.BenefitType == (int)BenefitTypeConstant.Minutes)
                {
                    sb.Append(language == ServiceLanguage.English ? " Minute," : "دقيقة ,");

                }
                else if (item.BenefitType == (int)BenefitTypeConstant.SMS)
                {
                    sb.Append(language == ServiceLanguage.English ? " SMS," : "رسالة ,");
                }
                else if (item.BenefitType == (int)BenefitTypeConstant.SocialMedia)
                {
                    sb.Append(language == ServiceLanguage.English ? " Giga Byte Social Media," : "جيجا بايت تواصل اجتماعى ,");
                }
                else
                {
                    sb.Append(language == ServiceLanguage.English ? " Giga Byte," : "جيجا بايت ,");
                }

            }
            // Drops the trailing comma left by the last item.
            sb = sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }

        /// <summary>
        /// Checks a code in a fixed order: environment bypass codes, the reserved-number code,
        /// record lookup, the retry budget, the one-minute lifetime, and finally the code
        /// comparison. For email-type codes the first argument holds the email address, not a phone
        /// number. The record is not changed here on success.
        /// </summary>
        public async Task ValidateConfirmationCode(string clientPhoneNumber, string confirmationCode, OTPType type, int? clientId = null)
        {
            // Staging and development accept a configured shared code, and production accepts its
            // own configured code. Either returns before any record is read, so the retry count
            // and expiry are not checked.
            if (_appSettings.General.IsStaging() || _appSettings.General.IsDevelopment())
            {
                if (confirmationCode == _appSettings.General.DevelopmentOTPCode)
                {
                    return;
                }
            }

            if (_appSettings.General.IsProduction())
            {
                if (confirmationCode == _appSettings.General.ProductionOTPCode)
                {
                    return;
                }
            }
            OTPCode oTPCode;
            // SMS, Login and ConfirmSimPurchase codes are keyed by phone number; every other type
            // is looked up by email.
            if (type == OTPType.SMS || type == OTPType.Login || type == OTPType.ConfirmSimPurchase)
            {
                if (clientPhoneNumber == APPLE_USER_PHONE && confirmationCode == APPLE_USER_CODE)
                {
                    return;
                }
                // Lookup uses the national form of the number, so local and international
                // spellings of the same line find the same record.
                oTPCode = await _otpCodeRepository.GetByPhoneNumber(clientPhoneNumber.ToSaudiNationalNumber());
                if (oTPCode == null)
                {
                    throw new KSAException(KSAExceptionCode.OTP.OtpRecordNotExist, LogLevel.Error);
                }
            }
            else
            {
                oTPCode = await _otpCodeRepository.GetByEmail(clientPhoneNumber);
                if (oTPCode == null)
                {
                    throw new KSAException(KSAExceptionCode.OTP.OtpRecordNotExist, LogLevel.Error);
                }
            }

            // A record whose retries are used up is reported as expired before the time check
            // runs.
            if (oTPCode.RetryCount == 0)
            {
                throw new KSAException(KSAExceptionCode.OTP.OtpExpired, LogLevel.Information);
            }
            // The code lives one minute from AddedDate. For example, a code added at 10:00:00 is
            // rejected as expired at 10:01:01.
            if (oTPCode.AddedDate.Value.AddMinutes(1) < DateTime.UtcNow)
            {
                throw new KSAException(KSAExceptionCode.OTP.OtpExpired, LogLevel.Information);
            }
            // A wrong code costs one retry and is persisted before throwing. With 3 retries left,
            // a wrong guess leaves 2 and reports an invalid code; with 1 left, it drops to 0 and
            // reports the code as expired. Expiry is checked first, so expired codes consume no
            // retries.
            if (oTPCode.ConfirmationCode != confirmationCode)
            {
                oTPCode.RetryCount--;
                await _otpCodeRepository.Update(oTPCode);
                if (oTPCode.RetryCount == 0)
                {
                    throw new KSAException(KSAExceptionCode.OTP.OtpExpired, LogLevel.Information);
                }
                else
                {
                    throw new KSAException(KSAExceptionCode.OTP.OtpConfirmationCodeInvalid, LogLevel.Error);
                }
            }
            // After a successful SMS check, a guest client whose stored number differs from the
            // verified one, compared in national form, gets the verified number saved.
            var client = clientId.HasValue ? await _clientRepository.Find(clientId.Value) : null;
            if (type == OTPType.SMS && client.IsGuestClient() && client?.PhoneNumber?.ToSaudiNationalNumber() != clientPhoneNumber.ToSaudiNationalNumber())
            {
                client.PhoneNumber = clientPhoneNumber;
                await _clientRepository.Update(client);
            }
        }

        /// <summary>
        /// Counts OTP records matching the parameters, delegating to the repository with "Id" as
        /// the counted column.
        /// </summary>
        public async Task<TotalsBase> GetTotals(OtpCodeParameters parameters)
        {
            return await _otpCodeRepository.GetTotals<OtpCodeParameters, TotalsBase>(parameters, "Id");
        }

        /// <summary>
        /// Cache key for the full secondary plan list, used by GetRoamingPageURL and
        /// GetPlanDetails.
        /// </summary>
        protected const string SECONDARYPLAN_CACHE_KEY = "secondaryPlanCacheKey";
        private readonly IPromotionRepository _promoRepository;
        private readonly IClientRepository _clientRepository;

        private async Task<string> GenerateOTP()
        {
            // The random draw is turned into text with ToStringWithLeadingZeroes(4), so codes are
            // compared and sent as strings.
            return (await _randomGeneratorService.Range(1, 9999)).ToStringWithLeadingZeroes(4);
        }

        /// <summary>
        /// Loads every secondary plan once and keeps it in the memory cache with absolute and
        /// sliding expirations measured in days.
        /// </summary>
        private async Task<IEnumerable<SecondaryPlan>> GetCachedSecondaryPlans()
        {
            var cacheKey = SECONDARYPLAN_CACHE_KEY;
            // With free caching enabled, the entry is dropped first, so every call reloads from
            // the repository.
            if (_appSettings.General.CachingEnableFreeCache) _memoryCache.Remove(cacheKey);
            return await _memoryCache.GetOrCreateAsync(cacheKey, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));
                return await _secondaryPlanRepository.GetAll();
            });
        }

        /// <summary>
        /// Builds the name, validity, price and link shown in a registration SMS. A secondary
        /// offering id takes precedence over a primary one. The method returns null when neither id
        /// is given or the id matches no cached plan, and the caller then sends the plain code
        /// text.
        /// </summary>
        private async Task<OTPPlanDTO> GetPlanDetails(Entities.API.Models.Auth.Mobile.PhoneNumberMobile login, ServiceLanguage language, string phoneNumber)
        {
            OTPPlanDTO plan = new OTPPlanDTO();
            _logger.LogTrace("Phone Number Mobile object {mobile}", JsonSerializer.Serialize(login));

            if (!string.IsNullOrEmpty(login.SecondaryOfferingId))
            {
                var allSecondaryPlans = await GetCachedSecondaryPlans();
                var secondaryPlan = allSecondaryPlans.Where(s => s.OfferingId == login.SecondaryOfferingId).FirstOrDefault();
                if (secondaryPlan is null)
                {
                    return null;
                }
                string comments = null;
                // For unlisted offerings comments stays null; concatenating null adds nothing, so
                // the name simply ends with a line break.
                if (OFFERING_IDS_WITH_COMMENTS.Contains(secondaryPlan.OfferingId))
                {
                    comments = language == ServiceLanguage.English ? " (" + secondaryPlan.Comment1EN + " - " + secondaryPlan.Comment2EN + ")" : " (" + secondaryPlan.Comment1AR + " - " + secondaryPlan.Comment2AR + ")";
                }
                plan.Name = language == ServiceLanguage.English ? "Addon: " + secondaryPlan.DisplayNameEN + "\n" + comments : "الإضافة: " + secondaryPlan.DisplayNameAR + "\n" + comments;
                // Without a numeric validity period, the additional-benefit text stands in for the
                // validity line.
                if (secondaryPlan.ValidityPeriod is null)
                {
                    plan.Validity = language == ServiceLanguage.English ? secondaryPlan.AdditionalBenefitEN ?? "" : "صالحة " + secondaryPlan.AdditionalBenefitAR;
                }
                else
                {
                    plan.Validity = language == ServiceLanguage.English ? $"Valid for {secondaryPlan.ValidityPeriod} {secondaryPlan.ValidityPeriodType?.GetDescriptionDTO()?.English}" : $"صالحة لمدة {secondaryPlan.ValidityPeriod} {secondaryPlan.ValidityPeriodType?.GetDescriptionDTO()?.Arabic}";
                }
                // Price text depends on the number's current plan and any promo code; see
                // GetPriceText.
                plan.Price = await GetPriceText(secondaryPlan.Price, phoneNumber, language, login.PromoCode);
                var lang = language.ToString().ToLower();
                // A plan link is built only in production and preproduction; elsewhere PlanUrl
                // keeps its default and the link line may be blank.
                if (_appSettings.General.IsProduction())
                {
                    plan.PlanUrl = "https://skylineconnect.example/" + lang + "/plan-details-page?planId=" + secondaryPlan.Id.ToString() + "&type=" + ((int)PlanType.SecondaryPlan).ToString();

                }
                else if (_appSettings.General.IsPreproduction())
                {
                    plan.PlanUrl = "https://ebt.skylineconnect.example/" + lang + "/plan-details-page?planId=" + secondaryPlan.Id.ToString() + "&type=" + ((int)PlanType.SecondaryPlan).ToString();
                }
            }
            else if (!string.IsNullOrEmpty(login.PrimaryOfferingId))
            {
                // The primary path mirrors the secondary one, except that it adds no comments and
                // uses the primary plan's validity fields.
                var allPrimaryPlans = await GetCachedPrimaryPlans();
                var primaryPlan = allPrimaryPlans.Where(p => p.OfferingId == login.PrimaryOfferingId).FirstOrDefault();

                if (primaryPlan is null)
                {
                    return null;
                }
                plan.Name = language == ServiceLanguage.English ? "Plan: " + primaryPlan.DisplayNameEN : "الباقة: " + primaryPlan.DisplayNameAR;
                // Falls back to the stored validity text when there is no monthly count.
                if (primaryPlan.MonthlyValidity is null)
                {
                    plan.Validity = language == ServiceLanguage.English ? primaryPlan.ValidityPeriodTextEN : primaryPlan.ValidityPeriodTextAR;
                }
                else
                {
                    plan.Validity = language == ServiceLanguage.English ? $"Valid for {primaryPlan.MonthlyValidity} {primaryPlan.ValidityPeriod?.GetDescriptionDTO()?.English}" : $"صالحة لمدة {primaryPlan.MonthlyValidity} {primaryPlan.ValidityPeriod?.GetDescriptionDTO()?.Arabic}";
                }
                plan.Price = await GetPriceText(primaryPlan.Price, phoneNumber, language, login.PromoCode);
                var lang = language.ToString().ToLower();
                if (_appSettings.General.IsProduction())
                {
                    plan.PlanUrl = "https://skylineconnect.example/" + lang + "/plan-details-page?planId=" + primaryPlan.Id.ToString() + "&type=" + ((int)PlanType.PrimaryPlan).ToString();

                }
                else if (_appSettings.General.IsPreproduction())
                {
                    plan.PlanUrl = "https://ebt.skylineconnect.example/" + lang + "/plan-details-page?planId=" + primaryPlan.Id.ToString() + "&type=" + ((int)PlanType.PrimaryPlan).ToString();
                }
            }
            else
            {
                return null;
            }

            return plan;
        }

        /// <summary>
        /// Chooses the auto-payment SMS text from the latest recurring payment for
        /// AutoPaymentPhoneNumber. The amount is printed with two decimals and the dates in the
        /// converted time zone set by GetOTPTypeForAutoPayment. With no payment found, the
        /// RemovePayment text is used, which reads no payment fields.
        /// </summary>
        public async Task<string> GetAutoPaymentSMS(Entities.API.Models.Auth.Mobile.PhoneNumberMobile request,ServiceLanguage language,string code)
        {
            var autoPayment = await _recurringPaymentRepository.GetLatestByMsisdn(request.AutoPaymentPhoneNumber.RemoveCountryCode());
            // Must run before the switch, because it also converts the payment's dates in place,
            // and those converted dates are the ones printed.
            RecurringPaymentOTPType type = GetOTPTypeForAutoPayment(autoPayment);
            return type switch
            {
                RecurringPaymentOTPType.BothDatesWithAmount =>
                        language == ServiceLanguage.English ? $"Dear Skyline Connect Customer, \nPlease provide the authentication code {code} to the Skyline Connect application to confirm the scheduled auto-payment for the amount {autoPayment.Amount.ToString("0.00")} during the period of {autoPayment.StartDate.Value.ToString("yyyy/dd/MM")} to {autoPayment.EndDate.Value.ToString("yyyy/dd/MM")} for the mobile number {request.AutoPaymentPhoneNumber} " : $"عزيزي عميل سكاي لاين كونكت، \nمن فضلك ادخل رمز الأمان الشخصي {code} في تطبيق سكاي لاين كونكت للتأكيد على جدولة الدفع التلقائي لمبلغ {autoPayment.Amount.ToString("0.00")} بداية من تاريخ {autoPayment.StartDate.Value.ToString("yyyy/dd/MM")} إلى تاريخ {autoPayment.EndDate.Value.ToString("yyyy/dd/MM")} وذلك لرقم الجوال {request.AutoPaymentPhoneNumber}",
                RecurringPaymentOTPType.NoDateswithAmmount =>
                        language == ServiceLanguage.English ? $"Dear Skyline Connect Customer, \nPlease provide the authentication code {code} to the Skyline Connect application to confirm the scheduled auto-payment for the amount {autoPayment.Amount.ToString("0.00")} for the mobile number {request.AutoPaymentPhoneNumber} " : $"عزيزي عميل سكاي لاين كونكت، \nمن فضلك ادخل رمز الأمان الشخصي {code} في تطبيق سكاي لاين كونكت للتأكيد على جدولة الدفع التلقائي لمبلغ {autoPayment.Amount.ToString("0.00")} وذلك لرقم الجوال {request.AutoPaymentPhoneNumber}",
                RecurringPaymentOTPType.BothDatesNoAmmount =>
                        language == ServiceLanguage.English ? $"Dear Skyline Connect Customer, \nPlease provide the authentication code {code} to the Skyline Connect application to confirm the scheduled auto-payment for the full bill amount during the period of {autoPayment.StartDate.Value.ToString("yyyy/dd/MM")} to {autoPayment.EndDate.Value.ToString("yyyy/dd/MM")} for the mobile number {request.AutoPaymentPhoneNumber}" : $"عزيزي عميل سكاي لاين كونكت، \nمن فضلك ادخل رمز الأمان الشخصي {code} في تطبيق سكاي لاين كونكت للتأكيد على جدولة الدفع التلقائي لإجمالي مبلغ الفاتورة بداية من تاريخ {autoPayment.StartDate.Value.ToString("yyyy/dd/MM")} إلى تاريخ {autoPayment.EndDate.Value.ToString("yyyy/dd/MM")} وذلك لرقم الجوال {request.AutoPaymentPhoneNumber}",
                RecurringPaymentOTPType.NoDatesNoAmmount =>
                        language == ServiceLanguage.English ? $"Dear Skyline Connect Customer, \nPlease provide the authentication code {code} to the Skyline Connect application to confirm the scheduled auto-payment for the full bill amount for the mobile number {request.AutoPaymentPhoneNumber}" : $"عزيزي عميل سكاي لاين كونكت، \nمن فضلك ادخل رمز الأمان الشخصي {code} في تطبيق سكاي لاين كونكت للتأكيد على جدولة الدفع التلقائي لإجمالي مبلغ الفاتورة وذلك لرقم الجوال {request.AutoPaymentPhoneNumber}",
                RecurringPaymentOTPType.RemovePayment =>
                        language == ServiceLanguage.English ? $"Dear Skyline Connect Customer, \nPlease provide the authentication code {code} to the Skyline Connect application to confirm the scheduled auto-payment for the mobile number {request.AutoPaymentPhoneNumber}" : $"عزيزي عميل سكاي لاين كونكت، \nمن فضلك ادخل رمز الأمان الشخصي {code} في تطبيق سكاي لاين كونكت للتأكيد على جدولة الدفع التلقائي لرقم الجوال {request.AutoPaymentPhoneNumber}",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Formats the price for the SMS, applying a promo discount when one exists. The wording
        /// depends on whether the number's currently purchased primary plan is postpaid or hybrid;
        /// if that plan is not among the cached plans, the number is treated as postpaid.
        /// </summary>
        private async Task<string> GetPriceText(decimal price, string phoneNumber, ServiceLanguage language, string promoCode = null)
        {
            PaymentType paymentType = PaymentType.PostPaid;
            var huaweiPlan = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(phoneNumber.RemoveCountryCode());

            var allPlans = await GetCachedPrimaryPlans();
            var plan = allPlans.Where(p => p.OfferingId == huaweiPlan?.OfferingId).FirstOrDefault();

            if (plan != null)
            {
                // Hybrid plans count as postpaid, so only a plan that is neither hybrid nor
                // postpaid is prepaid.
                paymentType = plan.IsHybrid || plan.PaymentType == PaymentType.PostPaid ? PaymentType.PostPaid : PaymentType.PrePaid;
            }

            // Only the first promotion returned for the code is applied; an unknown or empty code
            // leaves the price unchanged.
            if (!string.IsNullOrEmpty(promoCode))
            {
                var offers = await _promoRepository.Get(promoCode);
                if (offers != null && offers.Any())
                {
                    price = price.ApplyDiscount(offers.FirstOrDefault().DiscountPercentage);
                }
            }
            // The postpaid text shows the bare total, while the prepaid text adds a note about VAT
            // on the bill; the decimal is cast to double for formatting.
            if (paymentType == PaymentType.PostPaid)
            {
                return language == ServiceLanguage.English ? string.Format("Total price: {0} SAR", (double)price) : string.Format("اجمالي المبلغ: {0} ريال سعودي", (double)price);
            }
            else
            {
                return (language == ServiceLanguage.English ? string.Format("Total price: {0} SAR ", (double)price) + "(VAT will be included in your bill)" : string.Format("اجمالي المبلغ: {0} ريال سعودي ", (double)price) + "(سيتم اضافة الضريبة في الفاتورة الشهرية)");
            }
        }
        /// <summary>
        /// Same caching pattern as GetCachedSecondaryPlans, but it holds the primary plan list
        /// under its own key.
        /// </summary>
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            var cacheKey = CLIENT_PRIMARY_PLANS_KEY;
            if (_appSettings.General.CachingEnableFreeCache) _memoryCache.Remove(cacheKey);
            return await _memoryCache.GetOrCreateAsync(cacheKey, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));
                return await _primaryPlanRepository.GetAll();
            });
        }

        /// <summary>
        /// Classifies the latest recurring payment by whether it has a positive amount and a start
        /// date. A missing payment, or one with a negative amount that matches none of the four
        /// branches, yields RemovePayment.
        /// </summary>
        private RecurringPaymentOTPType GetOTPTypeForAutoPayment(RecurringPayment autoPayment)
        {

            if (autoPayment != null)
            {
                // Converts the dates on the passed entity itself, so the caller sees and prints
                // the converted values.
                autoPayment.StartDate = autoPayment.StartDate?.ToARTimeZone();
                autoPayment.EndDate = autoPayment.EndDate?.ToARTimeZone();
                // Only StartDate is tested for the date-based types, yet their texts also print
                // EndDate.
                if (autoPayment.Amount > 0 && autoPayment.StartDate != null)
                {
                    return RecurringPaymentOTPType.BothDatesWithAmount;
                }
                if (autoPayment.Amount > 0 && autoPayment.StartDate == null)
                {
                    return RecurringPaymentOTPType.NoDateswithAmmount;
                }
                if (autoPayment.Amount == 0 && autoPayment.StartDate != null)
                {
                    return RecurringPaymentOTPType.BothDatesNoAmmount;
                }
                if (autoPayment.Amount == 0 && autoPayment.StartDate == null)
                {
                    return RecurringPaymentOTPType.NoDatesNoAmmount;
                }
            }

            return RecurringPaymentOTPType.RemovePayment;
        }
    }
}
