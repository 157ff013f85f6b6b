/*
 * Builds itemised order-summary receipts (line items, sub-total, VAT, total and amount to pay) for
 * plan purchases and SIM orders, and picks the referral discount offer for a number. OrderSummary
 * loads settings, an optional commitment, the cached primary plans and an optional secondary plan,
 * then classifies the order with GetType. Extra-SIM and SIM-replacement orders are priced from
 * local data and returned early. Every other type first gets a one-off fee list from the Huawei
 * UtilityServices endpoint, then passes it to the matching Construct*OrderSummary method. Those
 * builders share three helpers (NumberFeeSummary, SubTotalSummary, TaxFeeSummary) and finish with
 * a Total line equal to the sum of the Totals entries added before it.
 */
using Hangfire;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.AspNetCore.Http;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.HuaweiModels.Common;
using TorroRex.Entities.API.Models.OrderSummaryModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.UtilityServices;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.ExtraSimModels;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using Microsoft.Extensions.Logging;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Post, _logger, _memoryCache and Config are used here but come from BaseHuaweiService; the
    /// constructor hands the memory cache and HTTP context accessor to that base.
    /// </summary>
    public class UtilityHuaweiService : BaseHuaweiService, IUtilityHuaweiService
    {
        #region Private Fields

        private readonly IGlobalSettingsService _globalSettingsService;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly ISecondaryPlanRepository _secondaryPlanRepository;
        private readonly ICommitmentRepository _commitmentRepository;
        private readonly IClientService _clientService;
        private readonly IClientReferralCodeInfoRepository _clientReferralCode;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IReferralCodeOffersRepository _referralOffersRepository;
        private readonly IMappingRepository _mappingRepository;
        private readonly IPickedMsisdnLogRepository _pickedMsisdnLogRepository;
        /// <summary>
        /// Fee item codes matched against FeeItemCode in the Huawei fee list; the first entry with
        /// either OFFER_FEE or OFFER_USAGE is taken as the plan's offer fee.
        /// </summary>
        private const string OFFER_FEE = "C_ONEOFF_OFFER";
        private const string OFFER_USAGE = "C_ONEOFF_USAGE";
        /// <summary>
        /// Fee item code of the line that carries the picked phone number's charge and its VAT.
        /// </summary>
        private const string MSISDN_FEE = "C_MSISND_PREMIUM_FEE";
        /// <summary>
        /// Offering ids compared only inside IsMazajiPostpaidPlan.
        /// </summary>
        private const string MAZAJI_400_POSTPAID_OFF_ID = "112450269";
        private const string MAZAJI_260_POSTPAID_OFF_ID = "1812168167";
        /// <summary>
        /// Memory-cache key for the full primary plan list that GetCachedPrimaryPlans fills.
        /// </summary>
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";
        /// <summary>
        /// Memory-cache key for the full client referral list that GetCachedClientOffers fills.
        /// </summary>
        private const string MGM_CLIENT_INFO_KEY = "MGMClientInfo:MGMClientInfo-all";
        #endregion

        #region Constructors

        /// <summary>
        /// Each dependency is resolved once from the service provider through extension methods and
        /// kept for the life of the instance.
        /// </summary>
        public UtilityHuaweiService(IServiceProvider serviceProvider, IMemoryCache memoryCache, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            _globalSettingsService = serviceProvider.GetGlobalSettingsService();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _secondaryPlanRepository = serviceProvider.GetSecondaryPlanRepository();
            _commitmentRepository = serviceProvider.GetCommitmentRepository();
            _clientService = serviceProvider.GetClientService();
            _clientReferralCode = serviceProvider.GetClientReferralCodeInfoRepository();
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
            _referralOffersRepository = serviceProvider.GetReferralCodeOffersRepository();
            _mappingRepository = serviceProvider.GetMappingRepository();
            _pickedMsisdnLogRepository = serviceProvider.GetPickedMsisdnLogRepository();
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Entry point that returns the receipt for a plan order; clientId is read with .Value on
        /// the non-MNP path, so that path needs a client id.
        /// </summary>
        public async Task<OrderSummaryResponse> OrderSummary(CalOneOffFeeRequest request, ServiceLanguage language, int? clientId = null)
        {
            // A null request is rejected with a KSAException before any logging or lookups.
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.EntityRequestObjectIsNull);
            }

            _logger.LogInformation("OrderSummary request from FE: {request}", JsonSerializer.Serialize(request));

            // The phone number is normalised in place on the request, so every later lookup and
            // the Huawei call see it without the country code.
            request.PhoneNumber = request.PhoneNumber.RemoveCountryCode();

            var settings = await _globalSettingsService.GetSettings();

            Commitment commitment = null;

            // A CommitmentId of 0 means no commitment; commitment then stays null, which later
            // switches off the free-number line and affects the fee call's flag.
            if (request.CommitmentId != 0)
            {
                commitment = await _commitmentRepository.Find(request.CommitmentId);
            }

            // The primary plan is matched on OfferingId in the cached list; when nothing matches
            // primaryPlan is null and GetType decides whether that is allowed.
            var plans = await GetCachedPrimaryPlans();
            _logger.LogInformation("all primary plan from cache : {plans}", JsonSerializer.Serialize(plans));
            var primaryPlan = plans.Where(p => p.OfferingId == request.PrimaryOfferingId).FirstOrDefault();
            SecondaryPlan secondaryPlan = null;
            PickedMsisdnLog pickedNumber = null;
            List<CalOneOffFeeRspMsgOneOffFeeListOneOffFee> oneOffFeeList = null;

            //csp secondary plan action
            if (!string.IsNullOrEmpty(request.SecondaryOfferingId))
            {
                // The secondary plan is only loaded when a secondary offering id was sent; it
                // drives the MBB and Guest cases.
                secondaryPlan = await _secondaryPlanRepository.Get(request.SecondaryOfferingId);
            }

            // GetType must run after both plan lookups, since its checks read both plans.
            var type = GetType(request, primaryPlan, secondaryPlan);
            MultiSimDTO extraSimInfo = null;

            // Extra-SIM orders are priced only from the client's allowed extra-SIM info and never
            // call the Huawei fee API.
            if (type == OrderSummaryType.ExtraSIM)
            {
                extraSimInfo = await _clientService.GetAllowedExtraSimInfo(clientId, request.PhoneNumber, language);
                return ConstructExtraSimOrderSummary(extraSimInfo, request.ExtraSimCount, settings, language);
            }
            // Junior orders load the same kind of SIM info but keep going, because their receipt
            // also needs the number fee from the fee list.
            if(type == OrderSummaryType.BlueJunior)
            {
                extraSimInfo = await _clientService.GetAllowedJoniorSimInfo(clientId, request.PhoneNumber, language);
            }

            // SIM replacement is priced from configuration only and returns before any number or
            // fee lookups.
            if (type == OrderSummaryType.SimReplacement)
            {
                return ConstructSimReplacementOrderSummary(request.SimType, settings, language);
            }

            NumberCategoryMapping activeNumberCategory = null;
            // For a new (non-MNP) number, the number the client picked is looked up to get its
            // tier, and the tier gives the active number category; for MNP orders
            // activeNumberCategory stays null and no discounted-number pricing applies.
            if (!request.IsMNP)
            {
                pickedNumber = await _pickedMsisdnLogRepository.GetPickedByMsisdnAndClientId(
                        request.PhoneNumber,
                        clientId.Value
                    );
                activeNumberCategory = await _mappingRepository.GetActiveNumberCategory(pickedNumber.NumberTier);
            }

            // The third message argument is true for MNP orders or orders with a commitment; any
            // null level in the response leaves oneOffFeeList null, and every builder tolerates a
            // null list through null-conditional lookups.
            oneOffFeeList = (await Post<CalOneOffFee_Rsp, CalOneOffFeeRspMsg>("apiaccess/UtilityServices/UtilityServices",
                HuaweiMessageBuilder.CalOneOffFeeMessage(
                        request.PhoneNumber,
                        request.PrimaryOfferingId,
                        request.IsMNP || commitment != null,
                        request.SecondaryOfferingId
                    )
                ))?.OneOffFeeList?.OneOffFee?.ToList();

            // Types not matched below (Prepaid and any other value) fall through to the prepaid
            // builder.
            switch (type)
            {
                case OrderSummaryType.MBB:
                    return ConstructMBBOrderSummary(oneOffFeeList, secondaryPlan, settings, language, activeNumberCategory);
                case OrderSummaryType.Guest:
                    return ConstructGuestOrderSummary(oneOffFeeList, secondaryPlan, settings, language, activeNumberCategory);
                case OrderSummaryType.Postpaid:
                    return ConstructPostpaidOrderSummary(oneOffFeeList, primaryPlan, request, commitment, settings, language, activeNumberCategory);
                case OrderSummaryType.BlueJunior:
                    return ConstructBlueJuniorSimOrderSummary(extraSimInfo, oneOffFeeList,settings, language);
                default:
                    return ConstructPrepaidOrderSummary(oneOffFeeList, primaryPlan, request, settings, language, activeNumberCategory);
            }
        }

        /// <summary>
        /// Returns the raw OriginalAmt of the first offer-fee entry, without ConvertHuaweiPrice,
        /// for the given offerings with no phone number; it returns 0 when the call returns nothing
        /// or no offer entry exists.
        /// </summary>
        public async Task<decimal> CalculatePlanFees(string primaryOfferingId = null, string secondaryOfferingId = null)
        {
            //call utilitei api
            var oneOffFeeList = (await Post<CalOneOffFee_Rsp, CalOneOffFeeRspMsg>("apiaccess/UtilityServices/UtilityServices",
                HuaweiMessageBuilder.CalOneOffFeeMessage(
                        null,
                        primaryOfferingId,
                        false,
                        secondaryOfferingId
                    )
                ))?.OneOffFeeList?.OneOffFee?.ToList();

            var settings = await _globalSettingsService.GetSettings();

            return oneOffFeeList?.Where(x => x?.FeeItemCode == OFFER_FEE || x.FeeItemCode == OFFER_USAGE)?.FirstOrDefault()?.OriginalAmt ?? 0;
        } 
        
        /// <summary>
        /// Returns all primary plans, cached in memory under one key with absolute and sliding
        /// lifetimes in days taken from configuration.
        /// </summary>
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            var cacheKey = CLIENT_PRIMARY_PLANS_KEY;
            //clear cache if enable free cache
            if (Config.General.CachingEnableFreeCache)
            {
                // When the free-cache switch is on, the entry is removed on every call, so
                // GetOrCreateAsync below reloads from the repository each time.
                this._memoryCache.Remove(cacheKey); 
            }
            // Look for cache key.
            return await _memoryCache.GetOrCreateAsync(cacheKey, async entry =>
             {
                 // Set cache options.
                 entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(
                     Config.General.cachingAbsoluteExpirationRelativeToNowDays); // Keep in cache for this time.
                 // The entry expires at whichever comes first: the absolute limit, or the sliding
                 // window passing without a read.
                 entry.SetSlidingExpiration(TimeSpan.FromDays(Config.General.cachingSlidingExpirationDays));
                 // Save data in cache.
                 return await _primaryPlanRepository.GetAll();
             });
        }
        #endregion

        #region Order Summaries

        /// <summary>
        /// Receipt for a data (MBB) order: a secondary-plan line priced by the offer fee, a
        /// number-fee line, sub-total, VAT and total.
        /// </summary>
        public OrderSummaryResponse ConstructMBBOrderSummary(List<CalOneOffFeeRspMsgOneOffFeeListOneOffFee> oneOffFeeList, SecondaryPlan secondaryPlan,
            Dictionary<SettingsType, string> settings, ServiceLanguage language, NumberCategoryMapping activeNumberCategory)
        {
            var response = new OrderSummaryResponse();

            // OriginalAmt of the first offer-fee entry; a missing entry becomes 0 through
            // GetValueOrDefault before conversion.
            var totalFeesWithoutSecondaryPlanDuplicateWithoutVat = oneOffFeeList?.Where(x => x?.FeeItemCode == OFFER_FEE || x.FeeItemCode == OFFER_USAGE)?.FirstOrDefault()?.OriginalAmt;
            decimal? totalFeesWithoutSecondaryPlanDuplicateWithoutVatConverted = totalFeesWithoutSecondaryPlanDuplicateWithoutVat.GetValueOrDefault().ConvertHuaweiPrice(
                                settings[SettingsType.ValueToDevideBy]);

            // The VAT amount of the same offer entry; VAT for this receipt comes only from this
            // entry, not from the whole fee list.
            var totalFeesWithoutSecondaryPlanDuplicateVat = oneOffFeeList?.Where(x => x?.FeeItemCode == OFFER_FEE || x.FeeItemCode == OFFER_USAGE)?.FirstOrDefault()?.TaxInfo.Amount;
            decimal? totalFeesWithoutSecondaryPlanDuplicateVatConverted = totalFeesWithoutSecondaryPlanDuplicateVat.GetValueOrDefault().ConvertHuaweiPrice(
                                settings[SettingsType.ValueToDevideBy]);

            // Any language other than English gets the Arabic display name.
            var receiptDisplayName = language != ServiceLanguage.English ?
                           secondaryPlan?.DisplayNameAR : secondaryPlan?.DisplayNameEN;

            response.ReceiptFields.Add(new ReceiptField(receiptDisplayName, totalFeesWithoutSecondaryPlanDuplicateWithoutVatConverted.Value));

            // Passing decimal.Zero makes the number fee 0 unless the active number category has a
            // valid discount, in which case NumberFeeSummary uses the category price times 10,000.
            response.ReceiptFields.Add(NumberFeeSummary(oneOffFeeList, settings, language, decimal.Zero, activeNumberCategory));

            // The sub-total must be added after all receipt lines, because SubTotalSummary sums
            // ReceiptFields at call time.
            response.Totals.Add(SubTotalSummary(response, language));
            response.Totals.Add(TaxFeeSummary(null, settings, language, totalFeesWithoutSecondaryPlanDuplicateVatConverted));

            // Summed before the Total line is added, so the total is sub-total plus VAT and is not
            // counted twice.
            var PriceToPay = response.Totals.Sum(x => x.Price);
            response.Totals.Add(new ReceiptField(language == ServiceLanguage.English ? "Total" : "المجموع", PriceToPay));

            response.PriceToPay = PriceToPay;
            return response;
        }

        /// <summary>
        /// Same layout as the MBB receipt, but the number fee is read from the fee list and VAT is
        /// the sum of every fee entry's tax amount.
        /// </summary>
        public OrderSummaryResponse ConstructGuestOrderSummary(List<CalOneOffFeeRspMsgOneOffFeeListOneOffFee> oneOffFeeList, SecondaryPlan secondaryPlan,
            Dictionary<SettingsType, string> settings, ServiceLanguage language, NumberCategoryMapping activeNumberCategory)
        {
            var response = new OrderSummaryResponse();

            var totalFeesWithoutSecondaryPlanDuplicateWithoutVat = oneOffFeeList?.Where(x => x?.FeeItemCode == OFFER_FEE || x.FeeItemCode == OFFER_USAGE)?.FirstOrDefault()?.OriginalAmt;
            decimal? totalFeesWithoutSecondaryPlanDuplicateWithoutVatConverted = totalFeesWithoutSecondaryPlanDuplicateWithoutVat.GetValueOrDefault().ConvertHuaweiPrice(
                                settings[SettingsType.ValueToDevideBy]);

            var receiptDisplayName = language != ServiceLanguage.English ?
                           secondaryPlan?.DisplayNameAR : secondaryPlan?.DisplayNameEN;

            response.ReceiptFields.Add(new ReceiptField(receiptDisplayName, totalFeesWithoutSecondaryPlanDuplicateWithoutVatConverted.Value));

            // A null amount lets NumberFeeSummary take the MSISDN fee entry's OriginalAmt, or the
            // discounted category price when that applies.
            response.ReceiptFields.Add(NumberFeeSummary(oneOffFeeList, settings, language, null, activeNumberCategory));
            response.Totals.Add(SubTotalSummary(response, language));
            // With a null amount, TaxFeeSummary adds up TaxInfo.Amount across all fee entries and
            // converts the sum.
            response.Totals.Add(TaxFeeSummary(oneOffFeeList, settings, language, null));

            var PriceToPay = response.Totals.Sum(x => x.Price);
            response.Totals.Add(new ReceiptField(language == ServiceLanguage.English ? "Total" : "المجموع", PriceToPay));

            response.PriceToPay = PriceToPay;
            return response;
        }

        /// <summary>
        /// Postpaid receipt: the plan price line marked as deposit, an optional discount line, an
        /// optional free extra-SIM line, a number-fee line or a free-with-commitment line, then
        /// sub-total, VAT and total; the response also carries the deposit text and the discount.
        /// </summary>
        public OrderSummaryResponse ConstructPostpaidOrderSummary(List<CalOneOffFeeRspMsgOneOffFeeListOneOffFee> oneOffFeeList, PrimaryPlan primaryPlan, CalOneOffFeeRequest request,
            Commitment commitment, Dictionary<SettingsType, string> settings, ServiceLanguage language, NumberCategoryMapping activeNumberCategory)
        {
            var response = new OrderSummaryResponse()
            {
                DepositText = GetDepositText(language),
            };

            // The offer-fee amount is read here, but the plan line below is priced from the plan
            // record, not from this fee.
            var totalWithoutVat = oneOffFeeList?.Where(x => x?.FeeItemCode == OFFER_FEE || x.FeeItemCode == OFFER_USAGE)?.FirstOrDefault()?.OriginalAmt;
            var totalWithoutVatConverted = totalWithoutVat.GetValueOrDefault().ConvertHuaweiPrice(
                                settings[SettingsType.ValueToDevideBy]);

            // The English name is read with ?. but the Arabic one is not; both branches expect a
            // non-null plan, as do the reads of primaryPlan that follow.
            var primaryDisplayName = language == ServiceLanguage.English ?
                            primaryPlan?.DisplayNameEN + " (Deposit fees)" : primaryPlan.DisplayNameAR + " (رسوم الإيداع)";

            // The discount comes from DiscountPercentage when that is above 0, as the gap between
            // the plan price and ApplyDiscount's result; otherwise discountAmount, or 0 when both
            // are absent.
            var percentage = request.DiscountPercentage ?? 0;
            decimal finalDiscount = 0;
            // eSIM plans are priced from ESimPrice, all others from Price.
            var primaryPlanPriceTemp = primaryPlan.HasESim ? primaryPlan.ESimPrice : primaryPlan.Price;
            var primaryPlanPrice = percentage > 0 ? primaryPlanPriceTemp - primaryPlanPriceTemp.ApplyDiscount(percentage)
                : request.discountAmount ?? 0;
            finalDiscount = primaryPlanPrice;
            if (percentage > 0)
            {
                primaryPlanPriceTemp.ApplyDiscount(percentage);
            }
            CalOneOffFeeRspMsgOneOffFeeListOneOffFee mazajiTaxNumber = null;
            decimal? primaryPlanTax = 0;
            // The VAT holder below is filled for every plan, but for non-hybrid plans its amount
            // (the configured postpaid VAT) is only logged; primaryPlanTax stays 0 until number
            // fees are added. For hybrid plans, with a price of 100 and a discount of 20, the VAT
            // is (100 - 20) * 0.15 = 12.
            _logger.LogInformation("hybrid plan and offering id = {offeringId}",JsonSerializer.Serialize(primaryPlan.OfferingId));
            //Hybrid plan VAT custom calculation: (Plan Price - Discount) * VAT%
                mazajiTaxNumber = new CalOneOffFeeRspMsgOneOffFeeListOneOffFee
                {
                    TaxInfo = new Entities.API.Models.HuaweiModels.Common.TaxInfo
                    {
                        Amount = primaryPlan.IsHybrid ? (primaryPlanPriceTemp - primaryPlanPrice) * (decimal)0.15 
                        : (decimal)Config.General.OnboardingPostPaidVat,
                    }
                };
            _logger.LogInformation("primary plan tax amount = {offeringId}", JsonSerializer.Serialize(mazajiTaxNumber.TaxInfo?.Amount));
            if (primaryPlan.IsHybrid)
            {
                primaryPlanTax += mazajiTaxNumber?.TaxInfo?.Amount ?? 0;
            }
            _logger.LogInformation("plan has Tax value = {tax}", JsonSerializer.Serialize(primaryPlanTax));
            // The plan line shows the undiscounted price; the discount appears as its own negative
            // line, so the sub-total comes out net of the discount.
            response.ReceiptFields.Add(new ReceiptField(primaryDisplayName, primaryPlanPriceTemp));

            // With a price of 100 and a discount of 20 the receipt gets "Discount" at -20, and the
            // sub-total over these two lines is 80.
            if (primaryPlanPrice > decimal.Zero)
            {
                var discountText = language == ServiceLanguage.English ? "Discount" : "خصم";
                response.ReceiptFields.Add(new ReceiptField(discountText, -primaryPlanPrice));
            }

            // Extra SIMs are shown at 0 and add nothing to the sub-total.
            if (request.ExtraSimCount > 0)
            {
                var displayName = language == ServiceLanguage.English ? "Extra Data SIM (free)" : "شريحة داتا اضافية (مجانية)";
                response.ReceiptFields.Add(new ReceiptField(displayName, 0));
            }

            // A commitment that is not marked IsFree replaces the number fee with a 0 line, and no
            // number VAT is added in that case.
            if (commitment != null && !commitment.IsFree)
            {
                var displayName = language == ServiceLanguage.English ? "Number fees (Free with Commitment)" : "سعر الرقم (مجاناً مع الإلتزام)";
                response.ReceiptFields.Add(new ReceiptField(displayName, 0));
            }
            else
            {
                response.ReceiptFields.Add(NumberFeeSummary(oneOffFeeList, settings, language, null, activeNumberCategory));
                // When the category discount applies, number VAT is category Price * 10,000 times
                // the tax rate. TaxRate is used when non-zero; otherwise it is TaxInfo.Amount /
                // OriginalAmt of the MSISDN entry, e.g. 15 / 115 ≈ 0.1304.
                decimal pickedMSISDNPriceVatInclusive = 0;
                //Display MSISDN number amount if there is any discount
                if (activeNumberCategory != null && activeNumberCategory.HasDiscount == true && activeNumberCategory.AmountBeforeDiscount !=0
                    && activeNumberCategory.AmountBeforeDiscount > activeNumberCategory.Price)
                {
                    //Get TaxInfo.Amount (15%)
                    var msisdnFeesPrice = oneOffFeeList?.Where(x => x?.FeeItemCode == MSISDN_FEE)?.FirstOrDefault()?.TaxInfo?.Amount ?? 0;
                    //Get OriginalAmount (115%)
                    var msisdnFeesPriceVatInclusive = oneOffFeeList?.Where(x => x?.FeeItemCode == MSISDN_FEE)?.FirstOrDefault()?.OriginalAmt ?? 0;
                    //Get TaxRate if it returned not zero
                    var taxRateValue = Convert.ToDecimal(oneOffFeeList?.Where(x => x?.FeeItemCode == MSISDN_FEE)?.FirstOrDefault()?.TaxInfo?.TaxRate);
                    //Check if tax rate vale zero then calculate it using TaxInfo.Amount / OriginalAmount
                    taxRateValue = taxRateValue == decimal.Zero ? (msisdnFeesPrice / msisdnFeesPriceVatInclusive) : taxRateValue;
                    //The number price will be the number category price * 10,000 ,, then fees will be [number price * (15%||tax rate value)]
                    pickedMSISDNPriceVatInclusive = (activeNumberCategory.Price * 10000) * taxRateValue;
                }
                else
                {
                    // Without a valid category discount, the MSISDN entry's own tax amount is
                    // used, or 0 when there is no such entry.
                    var pickedMSISDNPriceVat = oneOffFeeList?.Where(x => x?.FeeItemCode == MSISDN_FEE)?.FirstOrDefault()?.TaxInfo?.Amount ?? 0;
                    pickedMSISDNPriceVatInclusive = pickedMSISDNPriceVat;
                }
                // The number VAT is converted with the ValueToDevideBy setting before being added
                // to any hybrid plan VAT already held.
                primaryPlanTax = primaryPlanTax + pickedMSISDNPriceVatInclusive.ConvertHuaweiPrice(
                                settings[SettingsType.ValueToDevideBy]);
            }
            _logger.LogInformation("Tax value = {tax}", JsonSerializer.Serialize(primaryPlanTax));
            // Passing primaryPlanTax as the amount means the fee list's own tax totals are not
            // used for this receipt.
            response.Totals.Add(TaxFeeSummary(oneOffFeeList, settings, language, primaryPlanTax));
            // The sub-total is inserted at index 0, so it comes before VAT in Totals even though
            // it is built after it; both are summed for the total.
            response.Totals.Insert(0, SubTotalSummary(response, language));

            var PriceToPay = response.Totals.Sum(x => x.Price);
            response.Totals.Add(new ReceiptField(language == ServiceLanguage.English ? "Total" : "المجموع", PriceToPay));

            response.PriceToPay = PriceToPay;
            // Discount reports the discount worked out above (percentage-based or fixed amount),
            // not a value read back from the receipt lines.
            response.Discount = finalDiscount;
            return response;
        }

        /// <summary>
        /// Prepaid (and default) receipt, laid out like the postpaid one without a deposit or
        /// commitment handling. VAT here is always plan-price VAT plus number VAT, and the number
        /// part is left out for MNP orders.
        /// </summary>
        public OrderSummaryResponse ConstructPrepaidOrderSummary(List<CalOneOffFeeRspMsgOneOffFeeListOneOffFee> oneOffFeeList, PrimaryPlan primaryPlan, CalOneOffFeeRequest request,
            Dictionary<SettingsType, string> settings, ServiceLanguage language, NumberCategoryMapping activeNumberCategory)
        {
            var response = new OrderSummaryResponse();

            var totalFeeAmount = oneOffFeeList?.Where(x => x?.FeeItemCode == OFFER_FEE || x.FeeItemCode == OFFER_USAGE)?.FirstOrDefault()?.OriginalAmt;
            var totalFeeAmountConverted = totalFeeAmount.GetValueOrDefault().ConvertHuaweiPrice(
                                settings[SettingsType.ValueToDevideBy]);

            // If the fee is zero and the primary plan is Blue and prepaid or real hybrid, set totalFeeAmountConverted to primary plan price.
            totalFeeAmountConverted = totalFeeAmountConverted == decimal.Zero && primaryPlan.IsBlue
                && (primaryPlan.PaymentType == PaymentType.Prepaid || primaryPlan.IsRealHybrid ) ? primaryPlan.Price : totalFeeAmountConverted;

            // Non-English languages get the Arabic display name, read without a null check on the
            // plan.
            var primaryDisplayName = language != ServiceLanguage.English ?
                                primaryPlan.DisplayNameAR : primaryPlan?.DisplayNameEN;

            // Same discount rule as the postpaid builder: percentage-derived when above 0,
            // otherwise discountAmount, otherwise 0.
            var percentage = request.DiscountPercentage ?? 0;
            decimal finalDiscount = 0;
            var primaryPlanPriceTemp = primaryPlan.HasESim ? primaryPlan.ESimPrice : primaryPlan.Price;
            var primaryPlanPrice = percentage > 0 ? primaryPlanPriceTemp - primaryPlanPriceTemp.ApplyDiscount(percentage)
                : request.discountAmount ?? 0;
            finalDiscount = primaryPlanPrice;
            if (percentage > 0)
            {
                primaryPlanPriceTemp.ApplyDiscount(percentage);
            }
            decimal? primaryPlanTax = 0;
            CalOneOffFeeRspMsgOneOffFeeListOneOffFee mazajiTaxNumber = null;
            // Unlike postpaid, the 15% plan VAT is applied whatever the plan's hybrid flag: a
            // price of 50 with no discount gives 7.5.
            mazajiTaxNumber = new CalOneOffFeeRspMsgOneOffFeeListOneOffFee
            {
                TaxInfo = new Entities.API.Models.HuaweiModels.Common.TaxInfo
                {
                    Amount = (primaryPlanPriceTemp - primaryPlanPrice) * (decimal)0.15
                }
            };

            // The undiscounted plan price is listed; any discount follows as a negative line.
            response.ReceiptFields.Add(new ReceiptField(primaryDisplayName, primaryPlanPriceTemp));
            primaryPlanTax += mazajiTaxNumber?.TaxInfo?.Amount ?? 0;
            if (primaryPlanPrice > decimal.Zero)
            {
                var discountText = language == ServiceLanguage.English ? "Discount" : "خصم";
                response.ReceiptFields.Add(new ReceiptField(discountText, -primaryPlanPrice));
            }

            if (request.ExtraSimCount > 0)
            {
                var displayName = language == ServiceLanguage.English ? "Extra Data SIM (free)" : "شريحة داتا اضافية (مجانية)";
                response.ReceiptFields.Add(new ReceiptField(displayName, 0));
            }

            // For MNP orders no number-fee line is added and no number VAT is included.
            if (!request.IsMNP)
            {
                response.ReceiptFields.Add(NumberFeeSummary(oneOffFeeList, settings, language, null, activeNumberCategory));
                // Number VAT follows the same two branches as the postpaid builder: category Price
                // * 10,000 times the tax rate when the category discount applies, otherwise the
                // MSISDN entry's tax amount.
                decimal finalMsisdnPrice = 0;
                //Display MSISDN number amount if there is any discount
                if (activeNumberCategory != null && activeNumberCategory.HasDiscount == true && activeNumberCategory.AmountBeforeDiscount != decimal.Zero
                    && activeNumberCategory.AmountBeforeDiscount > activeNumberCategory.Price)
                {
                    //Get MSISDN number Fees (VAT)
                    var MSISDNPickedPriceVat = oneOffFeeList?.Where(x => x?.FeeItemCode == MSISDN_FEE)?.FirstOrDefault()?.TaxInfo?.Amount ?? 0;
                    //Get MSISDN number  (Fees)
                    var MSISDNPickedPriceVatInclusive = oneOffFeeList?.Where(x => x?.FeeItemCode == MSISDN_FEE)?.FirstOrDefault()?.OriginalAmt ?? 0;
                    //Get TaxRate if it returned not zero
                    var taxRateValue = Convert.ToDecimal(oneOffFeeList?.Where(x => x?.FeeItemCode == MSISDN_FEE)?.FirstOrDefault()?.TaxInfo?.TaxRate);
                    //Check if tax rate vale zero then calculate it using TaxInfo.Amount / OriginalAmount
                    taxRateValue = taxRateValue == decimal.Zero ? (MSISDNPickedPriceVat / MSISDNPickedPriceVatInclusive) : taxRateValue;
                    //The number price will be the number category price * 10,000 ,, then fees will be [number price * (15%|| tax rate value)]
                    finalMsisdnPrice = (activeNumberCategory.Price * 10000) * taxRateValue;
                }
                else
                {
                    var pickedMSISDNPriceVat = oneOffFeeList?.Where(x => x?.FeeItemCode == MSISDN_FEE)?.FirstOrDefault()?.TaxInfo?.Amount ?? 0;
                    finalMsisdnPrice = pickedMSISDNPriceVat;
                }
                // The number VAT is converted with the ValueToDevideBy setting and added to the
                // plan VAT.
                primaryPlanTax = primaryPlanTax + finalMsisdnPrice.ConvertHuaweiPrice(
                                settings[SettingsType.ValueToDevideBy]);
            }
            // Here the sub-total is appended before VAT, so Totals reads sub-total, VAT, Total.
            response.Totals.Add(SubTotalSummary(response, language));
            response.Totals.Add(TaxFeeSummary(oneOffFeeList, settings, language, primaryPlanTax));

            var PriceToPay = response.Totals.Sum(x => x.Price);
            response.Totals.Add(new ReceiptField(language == ServiceLanguage.English ? "Total" : "المجموع", PriceToPay));

            response.PriceToPay = PriceToPay;
            response.Discount = finalDiscount;
            return response;
        }

        /// <summary>
        /// SIM replacement receipt priced from configured fees: a line at the pre-VAT fee, VAT at
        /// 15% of it, and a total taken from the separately configured VAT-inclusive fee.
        /// </summary>
        private OrderSummaryResponse ConstructSimReplacementOrderSummary(SimType simType, Dictionary<SettingsType, string> settings, ServiceLanguage language)
        {
            var response = new OrderSummaryResponse();

            var firstLayerDisplayName = "";

            // English text is "Physical SIM" for physical SIMs and just the enum name for any
            // other SIM type.
            if (simType == SimType.Physical)
            {
                firstLayerDisplayName = language == ServiceLanguage.English ? $"{simType} SIM" : "شريحة عادية";
            }
            else
            {
                firstLayerDisplayName = language == ServiceLanguage.English ? $"{simType}" : "شريحة إلكترونية";
            }

            var simChargeWithoutVat = Config.General.SIMReplacementFeesWithoutVat;
            // With a pre-VAT fee of 40, the VAT line is 6.
            var simChargeVat = simChargeWithoutVat * (decimal)0.15;
            response.ReceiptFields.Add(new ReceiptField(firstLayerDisplayName, simChargeWithoutVat));

            // No response is passed because the explicit amount is used; SubTotalSummary only
            // reads the response when the amount is null.
            response.Totals.Add(SubTotalSummary(null, language, simChargeWithoutVat));
            response.Totals.Add(TaxFeeSummary(null, settings, language, simChargeVat));
            // The total is the configured VAT-inclusive fee, not the sum of the sub-total and VAT
            // lines.
            var totalSimCharge = Config.General.SIMReplacementFeesWithVat;
            response.Totals.Add(new ReceiptField(language == ServiceLanguage.English ? "Total" : "المجموع", totalSimCharge));

            response.PriceToPay = totalSimCharge;
            return response;
        }

        /// <summary>
        /// Extra-SIM receipt: the free allowance is used first at price 0, each remaining SIM is
        /// charged ExtraSimPrice, and VAT is 15% of the sub-total.
        /// </summary>
        public OrderSummaryResponse ConstructExtraSimOrderSummary(MultiSimDTO extraSimInfo, int extraSimCount, Dictionary<SettingsType, string> settings, ServiceLanguage language)
        {
            var response = new OrderSummaryResponse();
            // A running label number continues from the free SIMs into the paid ones, so with 2
            // free and 3 requested the lines read "Data SIM 1" and "Data SIM 2" at 0, then "Data
            // SIM 3" at the price.
            var simCounter = 1;

            // Free Extra SIM
            for (int i = 0; i < extraSimCount; i++)
            {
                // The inner loop takes free SIMs until the allowance or the remaining request runs
                // out, lowering both extraSimCount and extraSimInfo.FreeSimCount. The outer loop
                // bound shrinks as well, so the paid loop below sees only the leftover count.
                while (extraSimInfo.FreeSimCount > 0 && extraSimCount > 0)
                {
                    extraSimCount--;
                    string simText = language == ServiceLanguage.English ? $"Data SIM {simCounter}" : $"شريحة داتا {simCounter}";
                    response.ReceiptFields.Add(new ReceiptField(simText, 0));
                    ++simCounter;
                    --extraSimInfo.FreeSimCount;
                }
            }
            // Paid Extra SIM
            for (int i = 0; i < extraSimCount; i++)
            {
                // simCounter++ appears in both branches of the conditional, but only the chosen
                // branch runs, so each paid line moves the counter up by one.
                string simText = language == ServiceLanguage.English ? $"Data SIM {simCounter++}" : $"شريحة داتا {simCounter++}";
                response.ReceiptFields.Add(new ReceiptField(simText, extraSimInfo.ExtraSimPrice));
            }
            // Total
            var subtotal = response.ReceiptFields?.Sum(x => x?.Price) ?? 0;
            // Traced with 1 paid SIM at 30: sub-total 30, VAT 4.5, total 34.5; when every SIM is
            // free, VAT and total are 0.
            var vat = subtotal == decimal.Zero ? decimal.Zero : subtotal * (decimal)0.15;

            response.Totals.Add(SubTotalSummary(null, language, subtotal));
            response.Totals.Add(TaxFeeSummary(null, settings, language, vat));

            var totalCharge = subtotal + vat;
            response.Totals.Add(new ReceiptField(language == ServiceLanguage.English ? "Total" : "المجموع", totalCharge));
            response.PriceToPay = totalCharge;

            return response;
        }

        /// <summary>
        /// Junior receipt: the junior SIM price plus the number fee, with 15% VAT charged only on
        /// the number fee.
        /// </summary>
        public OrderSummaryResponse ConstructBlueJuniorSimOrderSummary(MultiSimDTO extraSimInfo, List<CalOneOffFeeRspMsgOneOffFeeListOneOffFee> oneOffFeeList, Dictionary<SettingsType, string> settings, ServiceLanguage language)
        {
            var response = new OrderSummaryResponse();
            var simDisplayName = language == ServiceLanguage.English ? "Jonior SIM " : "شريحة صغيرة ";
            // Paid Extra SIM
            response.ReceiptFields.Add(new ReceiptField(simDisplayName, extraSimInfo.JuniorSimPrice));

            // The MSISDN entry's OriginalAmt is converted with ValueToDevideBy; a missing entry
            // gives 0.
            var pickedMSISDNPriceVatInclusive = oneOffFeeList?.Where(x => x?.FeeItemCode == MSISDN_FEE)?.FirstOrDefault()?.OriginalAmt;
            decimal? pickedMSISDNPriceVatInclusiveConverted = pickedMSISDNPriceVatInclusive.GetValueOrDefault().ConvertHuaweiPrice(settings[SettingsType.ValueToDevideBy]);
            var displayName = language == ServiceLanguage.English ? "Number fees" : "سعر الرقم";
            response.ReceiptFields.Add(new ReceiptField(displayName, pickedMSISDNPriceVatInclusiveConverted.Value));

            // Total
            var subtotal = response.ReceiptFields.Sum(x => x?.Price);
            // A SIM price of 20 and a converted number fee of 10 give a sub-total of 30, VAT of
            // 1.5 and a total of 31.5.
            var vat = pickedMSISDNPriceVatInclusiveConverted == 0 ? 0 : pickedMSISDNPriceVatInclusiveConverted * (decimal)0.15;

            response.Totals.Add(SubTotalSummary(null, language, subtotal));
            response.Totals.Add(TaxFeeSummary(null, settings, language, vat));

            // The sub-total is nullable; a null total is shown and charged as 0.
            var totalCharge = subtotal + vat;
            response.Totals.Add(new ReceiptField(language == ServiceLanguage.English ? "Total" : "المجموع", totalCharge ?? 0));
            response.PriceToPay = totalCharge ?? 0;

            return response;
        }
        #endregion

        #region Private Methods for Order Summaries

        /// <summary>
        /// Chooses the receipt type by checking in a fixed order; the first matching rule wins, so
        /// reordering the checks changes results.
        /// </summary>
        private OrderSummaryType GetType(CalOneOffFeeRequest request, PrimaryPlan primaryPlan, SecondaryPlan secondaryPlan)
        {
            // The request is rejected only when neither plan was found.
            if (primaryPlan == null && secondaryPlan == null)
            {
                throw new KSAException(KSAExceptionCode.Plan.PlansNotFound);
            }

            // SIM replacement is picked by the exact item name, before any plan flags are read.
            if (request.ItemToBeDeliveredName == "SimReplacement")
            {
                return OrderSummaryType.SimReplacement;
            }

            // A junior plan wins over every data, guest, multi-SIM and payment-type check below.
            if (primaryPlan.IsJuniorPlan)
            {
                return OrderSummaryType.BlueJunior;
            }

            // Data and guest plans get their own receipts only when a secondary plan is present;
            // without one they fall through to the later checks.
            if (primaryPlan.IsDataPlan && secondaryPlan != null)
            {
                return OrderSummaryType.MBB;
            }

            if (primaryPlan.IsGuestPlan && secondaryPlan != null)
            {
                return OrderSummaryType.Guest;
            }

            if (primaryPlan.IsMultiSimPlan)
            {
                return OrderSummaryType.ExtraSIM;
            }

            // Non-hybrid postpaid plans get the postpaid receipt; hybrid postpaid plans and
            // everything else end up as Prepaid.
            if (primaryPlan.PaymentType == PaymentType.Postpaid &&
                !primaryPlan.IsHybrid && !primaryPlan.IsMultiSimPlan)
            {
                return OrderSummaryType.Postpaid;
            }

            return OrderSummaryType.Prepaid;
        }

        /// <summary>
        /// Builds the VAT line. An explicit amount is used as given; without one, the tax amounts
        /// of all fee entries are summed and converted, and a null list gives 0. ExtraAmount, when
        /// given, is added on top.
        /// </summary>
        private ReceiptField TaxFeeSummary(List<CalOneOffFeeRspMsgOneOffFeeListOneOffFee> oneOffFeeList, Dictionary<SettingsType, string> settings,
        ServiceLanguage language, decimal? amount = null,decimal? ExtraAmount = null)
        {
            var convertedAmount = amount ?? (oneOffFeeList?.Sum(x => x?.TaxInfo?.Amount).Value.ConvertHuaweiPrice(
                            settings[SettingsType.ValueToDevideBy]) ?? 0);
            if (ExtraAmount.HasValue)
            {
                convertedAmount += ExtraAmount.Value;
            }

            // The label always says 15% whatever amount is shown.
            var firstLayerDisplayName = language == ServiceLanguage.English ? "VAT (+15%)" : "ضريبة القيمة المضافة (+15%)";
            return new ReceiptField(firstLayerDisplayName, convertedAmount);
        }

        /// <summary>
        /// Builds the sub-total line from an explicit amount, or else by summing the prices of the
        /// response's current receipt lines.
        /// </summary>
        private ReceiptField SubTotalSummary(OrderSummaryResponse orderSummary, ServiceLanguage language, decimal? amount = null)
        {
            var firstLayerDisplayName = language == ServiceLanguage.English ? "Sub-total" : "المجموع الفرعي";
            // When no amount is passed, orderSummary must be non-null.
            var convertedAmount = amount ?? orderSummary.ReceiptFields?.Sum(x => x?.Price) ?? 0;
            return new ReceiptField(firstLayerDisplayName, convertedAmount);
        }

        /// <summary>
        /// Builds the number-fee line from the explicit amount or the MSISDN entry's OriginalAmt,
        /// then converts it with ValueToDevideBy.
        /// </summary>
        private ReceiptField NumberFeeSummary(List<CalOneOffFeeRspMsgOneOffFeeListOneOffFee> oneOffFeeList, Dictionary<SettingsType, string> settings,
            ServiceLanguage language, decimal? amount = null, NumberCategoryMapping activeNumberCategory=null)
        {
            var convertedAmount = amount ?? oneOffFeeList?.Where(x => x?.FeeItemCode == MSISDN_FEE)?.FirstOrDefault()?.OriginalAmt ?? 0;
            // If there is an active number category with a discount then set convertedAmount to 2 Options
            //  1- IF Discount is Active (Yes) & amount before discount is set & price after discount is less than before discount
            //     formula = MSISDN Category's Price * 10,000 
            //  2- ELSE Amount.  
            if (activeNumberCategory != null)
            {
                 // The override needs all three: a discount flag set to true, a non-zero
                 // before-discount amount, and a before-discount amount above the current price.
                 // With a category price of 5 and a before-discount of 8, the raw amount becomes
                 // 50,000 before conversion.
                 if(activeNumberCategory.HasDiscount == true && activeNumberCategory.AmountBeforeDiscount != decimal.Zero
                    && activeNumberCategory.AmountBeforeDiscount > activeNumberCategory.Price)
                {
                    convertedAmount = activeNumberCategory.Price * 10000;
                } 
            }
            var firstLayerDisplayName = language == ServiceLanguage.English ? "Number fees" : "سعر الرقم";
            return new ReceiptField(firstLayerDisplayName, convertedAmount.ConvertHuaweiPrice(settings[SettingsType.ValueToDevideBy]));
        }

        /// <summary>
        /// Deposit text comes from configuration, English or Arabic by language.
        /// </summary>
        private string GetDepositText(ServiceLanguage language)
        {
            return language == ServiceLanguage.English ? Config.DepositText.EN : Config.DepositText.AR;
        }

        /// <summary>
        /// True when the plan's offering id is one of the two constants above.
        /// </summary>
        private bool IsMazajiPostpaidPlan(PrimaryPlan primaryPlan)
        {
            return primaryPlan.OfferingId == MAZAJI_400_POSTPAID_OFF_ID || primaryPlan.OfferingId == MAZAJI_260_POSTPAID_OFF_ID ;
        }
        #endregion
        #region Mangem Offering
        /// <summary>
        /// Builds the referral secondary plan offer for the given number
        /// </summary>
        public async Task<SecondaryPlan>  PrepareMGMSecondaryPlanRequest(string msisdn, PrimaryPlan primaryPlan,  PrimaryPlan ServiceNumberprimaryPlan)
        {
            //OfferingId = service number plan offering
            var referralCodeOffers = (await _referralOffersRepository.GetAll()).ToList();

            // The default offer comes from the first referral offer flagged as default for the
            // service number plan's payment type: postpaid when that plan is postpaid, prepaid
            // otherwise. It is null when there is no such offer.
            var secondaryPlanFromOfferConfigFile = new SecondaryPlan
            {
                OfferingId = ServiceNumberprimaryPlan.PaymentType == PaymentType.Postpaid ?
                referralCodeOffers.Where(a => a.PaymentType == PaymentType.Postpaid && a.IsDefault).Select(a=> a.OfferId).FirstOrDefault():
                referralCodeOffers.Where(a => a.PaymentType == PaymentType.Prepaid && a.IsDefault).Select(a => a.OfferId).FirstOrDefault()
            };
            //We will query ClientReferralCodeInfo with the passed msisdn from the body 
            var offerList = await GetCachedClientOffers();
            // The default is replaced only when cached referral records exist for this msisdn.
            if (offerList != null && offerList.Any())
            {
                // Where never returns null, so the null check that follows always passes; a number
                // with no records keeps the default.
                var ClientInfo = offerList.Where(a => a.Msisdn == msisdn).ToList();
                if (ClientInfo != null)
                {
                    // A single referral record supplies its DiscountOfferId directly, without
                    // checking which plan it belongs to.
                    if (ClientInfo.Count() == 1)
                    {
                        //we will take the first Client Referral Info  then pull the discount percentage from client the first object (by default we will get one records = 1-1 relation )
                        var clientDiscountPercentage = ClientInfo.FirstOrDefault()?.DiscountPercentage;
                        //we pull the discount itam from client table
                        secondaryPlanFromOfferConfigFile.OfferingId = ClientInfo.FirstOrDefault().DiscountOfferId;
                    }
                    else if (ClientInfo.Count() > 1)
                    {
                        //we pull the the Client where service offering ID equal to
                        var clientDiscountPercentage =  ClientInfo.Where(p => p.PrimaryOfferingId == primaryPlan.OfferingId).FirstOrDefault();
                        // With several records, only one whose PrimaryOfferingId matches the
                        // ordered plan replaces the default; if none matches, the default stays.
                        if (clientDiscountPercentage != null)
                        {
                            var clientDiscountPercentage1 = clientDiscountPercentage?.DiscountPercentage;
                            secondaryPlanFromOfferConfigFile.OfferingId = clientDiscountPercentage.DiscountOfferId;
                        }
                    }
                }
                
            }

            // Only OfferingId is set on the returned plan.
            return secondaryPlanFromOfferConfigFile;
        }

       
        #endregion
        #region helper method
        /// <summary>
        /// Get client referral code info from cache if exists or from database
        /// </summary>
        private async Task<IEnumerable<ClientReferralCodeInfo>> GetCachedClientOffers()
        {
            // Client referral records cached under one key with the same configured lifetimes as
            // the plan cache; unlike the plan cache, this entry is never cleared by the free-cache
            // switch.
            var cacheKey = MGM_CLIENT_INFO_KEY;
            // Look for cache key.
            return await _memoryCache.GetOrCreateAsync(cacheKey, async entry =>
            {
                // Set cache options.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(
                    Config.General.cachingAbsoluteExpirationRelativeToNowDays); // Keep in cache for this time.
                // Expiry comes at the absolute limit or after the sliding window passes without a
                // read, whichever is first.
                entry.SetSlidingExpiration(TimeSpan.FromDays(Config.General.cachingSlidingExpirationDays));
                // Save data in cache.
                return await _clientReferralCode.GetAll();
            });
        }
        #endregion

        /// <summary>
        /// Receipt categories with explicit integer values; GetType picks one and OrderSummary
        /// routes on it.
        /// </summary>
        internal enum OrderSummaryType
        {
            MBB = 0,
            Guest = 1,
            Prepaid = 2,
            Postpaid = 3,
            MNPPostpaid = 4,
            ExtraSIM = 5,
            SimReplacement = 6,
            BlueJunior = 7,
        }
    }
}
