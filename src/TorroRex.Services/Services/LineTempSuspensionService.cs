/*
 * Validates and carries out a temporary suspension or resumption of a subscriber's mobile line
 * through a remote subscriber and billing API, and reports the line's suspension status and fees.
 * TempSuspenAndResumeLine checks the request, client, plan, debts and yearly limit. It then posts
 * an offering change and a status change through the base class's Post, repeats the same sequence
 * for each linked junior line when the plan allows juniors, and records every completed operation
 * in the suspension repository. GetCachedPrimaryPlans supplies the plan catalogue used for the
 * plan checks. GetStatus reads the last recorded operation and turns its age into days and fees
 * using the values in _appSettings.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Common;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.LineTempSuspension;
using TorroRex.Common.Exceptions;
using System.Linq;
using TorroRex.Common.Extensions;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Database.Models;
using TorroRex.Services.Helpers;
using TorroRex.Entities.API.Models.HuaweiModels;
using System.Text.Json;
using TorroRex.Entities.Database.Models.OfferingServices;
using TorroRex.Entities.Database.Models.SubscriberServices;
using System.Collections.Generic;
using TorroRex.Entities.Constants;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Every dependency is resolved in the constructor from the service provider through extension
    /// methods, while the base class gets the same provider, cache and HTTP context accessor and
    /// supplies Post, _appSettings, _memoryCache and _logger.
    /// </summary>
    public class LineTempSuspensionService : BaseHuaweiService, ILineTempSuspensionService
    {
        private readonly ILineTempSuspensionRepository _lineTempSuspensioRepository;
        private readonly IClientRepository _clientRepository;
        private readonly IOfferingHuaweiService _offeringService;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly IClientService _clientService;
        private readonly IBillingHuaweiService _billingHuaweiService;
        private readonly IPromissoryNoteRepository _promissoryNoteRepository;
        private readonly ISubscriberHuaweiService _subscriberHuaweiService;
        private readonly IJuniorBlueLogRepository _juniorRepository;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        /// <summary>
        /// Cache key under which GetCachedPrimaryPlans stores the full primary plan list.
        /// </summary>
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";

        /// <summary>
        /// Caps the offering-deletion retry loops: the counter is incremented on each failure and
        /// the loop throws once it reaches this value, so deletion is attempted at most three times
        /// (failures at counts 0, 1 and 2 raise it to 3 and rethrow).
        /// </summary>
        public const int MAX_RETRIES = 3;

        public LineTempSuspensionService(
            IServiceProvider serviceProvider,
            IMemoryCache memoryCache,
            IHttpContextAccessor httpContextAccessor) : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            _lineTempSuspensioRepository = serviceProvider.GetLineTempSuspensionRepository();
            _clientRepository = serviceProvider.GetClientRepository();
            _offeringService = serviceProvider.GetOfferingHuaweiService();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _clientService = serviceProvider.GetClientService();
            _billingHuaweiService = serviceProvider.GetBillingHuaweiService();
            _promissoryNoteRepository = serviceProvider.GetPromissoryNoteRepository();
            _subscriberHuaweiService = serviceProvider.GetSubscriberHuaweiService();
            _juniorRepository = serviceProvider.GetJuniorBlueLogRepository();
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
        }

        /// <summary>
        /// Deactivate adds the temporary-suspension offering, waits 5 seconds, then changes the
        /// line status. Activate changes the status first, handles junior lines, waits 10 seconds,
        /// then deletes that offering. Only a run that reaches the end, or recovers in the catch
        /// block below, writes a LineTempSuspension record for the main line.
        /// </summary>
        public async Task TempSuspenAndResumeLine(int clientId, LineTempSuspensionRequest Request)
        {
            // Declared outside the try so the catch block can still use client.Id and the computed
            // day count when it records a recovered activation.
            Client client = null;
            int suspensionDays = 0;
            try
            {
                // An empty number is rejected before any normalisation or remote call.
                if (string.IsNullOrEmpty(Request.PhoneNumber)) throw new KSAException(KSAExceptionCode.Client.MobileNumberRequired);

                // The normalised number is written back onto the request, so every later lookup,
                // remote message and log uses the same local form.
                Request.PhoneNumber = Request.PhoneNumber.RemoveCountryCode();

                client = await _clientRepository.Find(clientId);

                if (client == null) throw new KSAException(KSAExceptionCode.Client.Unauthenticated);

                // Stops a client from suspending or resuming a number not linked to their own
                // account.
                var isMsisdnMatched = await _clientService.ValidateMsisdnWithClientId(clientId, Request.PhoneNumber);
                if (!isMsisdnMatched) throw new KSAException(KSAExceptionCode.Client.MobileNumberDoesNotMatch);

                var purchasedPrimaryPlan = await _offeringService.QueryPurchasedPrimaryOffering(Request.PhoneNumber);

                var primaryPlans = await GetCachedPrimaryPlans();

                // The purchased offering is matched to the local catalogue by OfferingId; when
                // nothing matches, purchasedPlan is null and both plan checks below are skipped.
                var purchasedPlan = primaryPlans.Where(p => p.OfferingId == purchasedPrimaryPlan?.OfferingId).FirstOrDefault();

                // Only postpaid plans or hybrid plans may be suspended; a prepaid, non-hybrid plan
                // is refused.
                if (purchasedPlan != null && purchasedPlan.PaymentType != PaymentType.PostPaid && purchasedPlan.IsHybrid == false)
                {
                    throw new KSAException(KSAExceptionCode.LineTempSuspension.LinePlanDoseNotSupportTemporarySuspension);
                }

                if (purchasedPlan != null && purchasedPlan.IsJuniorPlan == true)
                {
                    throw new KSAException(KSAExceptionCode.LineTempSuspension.JuniorPlanDoesNotSupportTemporarySuspension);
                }

                // A number whose first digit is '8' after the country code is removed is refused
                // regardless of plan.
                if (Request.PhoneNumber.RemoveCountryCode().ElementAtOrDefault(0) == '8')
                {
                    throw new KSAException(KSAExceptionCode.LineTempSuspension.TemporarySuspensionDoesNotSupport);
                }

                // The already-deactivated check only applies to suspension requests; a resume
                // request skips this remote lookup.
                if (Request.OperateType == LineOperateType.Deactivate)
                {
                    var subscriberDto = await _subscriberHuaweiService.QuerySubInfo(Request.PhoneNumber);
                    if (subscriberDto?.Subscriber?.SubStatus != null && subscriberDto.Subscriber.SubStatus == (int)HuaweiSubStatus.Deactive)
                    {
                        throw new KSAException(KSAExceptionCode.LineTempSuspension.LineIsAlreadyCompletlySuspended);
                    }
                }

                var promissoryNote = await _promissoryNoteRepository.GetPromissoryByClientMsisdn(Request.PhoneNumber);

                var invoices = await _billingHuaweiService.QueryBillHistory(new QueryInvoiceRequest
                {
                    PhoneNumber = Request.PhoneNumber,
                    PaymentType = PaymentType.PostPaid
                });

                // An active promissory note or any pending postpaid bill blocks both suspension
                // and resumption.
                if ((promissoryNote != null && promissoryNote.Status == PromissoryNoteStatus.Active) ||
                    (invoices.PendingBills != null && invoices.PendingBills.Any()))
                    throw new KSAException(KSAExceptionCode.LineTempSuspension.ClientNotBelongToPostPaid);

                var suspension = await _lineTempSuspensioRepository.GetLastSuspension(Request.PhoneNumber);
                if (suspension != null)
                {
                    // A new suspension is refused while the most recent record is less than a year
                    // old; resumption is not limited by this rule.
                    if (suspension.RequestDate > DateTime.Now.AddYears(-1) && Request.OperateType == LineOperateType.Deactivate)
                    {
                        throw new KSAException(KSAExceptionCode.LineTempSuspension.LineReachedActivationLimitPerYear);
                    }
                }

                // Days since the last record: 0 when there is none, 1 for anything under 24 hours,
                // otherwise whole elapsed days. For example, 5 hours gives 1, 30 hours gives 1 and
                // 50 hours gives 2. Only resumption records store this value.
                suspensionDays = suspension is not null ? (DateTime.Now - suspension.RequestDate).TotalHours < 24 ? 1 : (DateTime.Now - suspension.RequestDate).Days : 0;

                _logger.LogInformation("Try to {operatetype} line with request: {request}",
                 Enum.GetName(typeof(LineOperateType), Request.OperateType),
                 JsonSerializer.Serialize(Request));

                if (Request.OperateType == LineOperateType.Deactivate)
                {
                    // The suspension offering is added before the status change, and the status
                    // change is sent only after this call returns and the fixed 5-second pause has
                    // passed.
                    await Post<ChangeSupplementaryOffering_Rsp, ChangeSupplementaryOfferingRspMsg>(
                    "apiaccess/OfferingServices/OfferingServices",
                    HuaweiMessageBuilder.ChangeSupplementaryOfferingMessage(Request.PhoneNumber, _appSettings.General.TempSuspensionOfferId, 0, "0", "A"));

                    await Task.Delay(5000);
                }

                // The integer value of OperateType is passed as the status code, so the same
                // message builder serves both directions.
                var changeStatusResult = await Post<ChangeSubStatus_Rsp, ChangeSubStatusRspMsg>(
                    "apiaccess/SubscriberServices/SubscriberServices",
                    HuaweiMessageBuilder.SuspendLine(Request.PhoneNumber, (int)Request.OperateType)
                );

                // A null status result ends the method quietly: no junior lines are touched and
                // nothing is recorded.
                if (changeStatusResult == null) return;

                // Junior lines follow the parent's operation only when the parent's catalogue plan
                // allows at least one junior.
                if (purchasedPlan != null && purchasedPlan.AllowedJuniorCount > 0)
                {
                    ClientMsisdn juniorDetails = default;
                    int retries = 0;
                    IEnumerable<JuniorBlueLog> juniorBlueChilds = default;
                        juniorBlueChilds = await _juniorRepository.GetByParentMsisdn(Request.PhoneNumber);
                        if (juniorBlueChilds is not null)
                        {
                            foreach (var juniorBlue in juniorBlueChilds)
                            {
                            // The retry counter is reset per junior, so each child line gets its
                            // own three deletion attempts.
                            retries = 0;
                            try
                            {

                                juniorDetails = await _clientMsisdnRepository.Get(juniorBlue.JuniorClienId, juniorBlue.JuniorMsisdn);
                                // A junior log entry without a matching ClientMsisdn is skipped
                                // without logging.
                                if (juniorDetails is null) continue;

                                _logger.LogInformation("Try to {operatetype} junior line with phoneNumber: {phoneNumber}",
                                Enum.GetName(typeof(LineOperateType), Request.OperateType),
                                juniorDetails.PhoneNumber);

                                // Each junior waits 5 seconds before its own requests, so N
                                // juniors add at least 5·N seconds to the call.
                                await Task.Delay(5000);

                                if (Request.OperateType == LineOperateType.Deactivate)
                                {
                                    await Post<ChangeSupplementaryOffering_Rsp, ChangeSupplementaryOfferingRspMsg>(
                                        "apiaccess/OfferingServices/OfferingServices",
                                        HuaweiMessageBuilder.ChangeSupplementaryOfferingMessage(juniorDetails.PhoneNumber, _appSettings.General.TempSuspensionOfferId, 0, "0", "A"));
                                }

                                await Post<ChangeSubStatus_Rsp, ChangeSubStatusRspMsg>(
                                "apiaccess/SubscriberServices/SubscriberServices",
                                HuaweiMessageBuilder.SuspendLine(juniorDetails.PhoneNumber, (int)Request.OperateType));

                                if (Request.OperateType == LineOperateType.Activate)
                                {
                                    await Task.Delay(10000);

                                    await Post<ChangeSupplementaryOffering_Rsp, ChangeSupplementaryOfferingRspMsg>(
                                   "apiaccess/OfferingServices/OfferingServices",
                                   HuaweiMessageBuilder.DeleteSupplementaryOfferingMessage(juniorDetails.PhoneNumber, _appSettings.General.TempSuspensionOfferId));
                                }

                                // The junior record reuses the parent's suspensionDays, computed
                                // from the parent's last record, and stores 0 for a suspension.
                                var suspensiondataJunior = new LineTempSuspension
                                {
                                    RequestDate = DateTime.UtcNow,
                                    clientId = juniorDetails.ClientId,
                                    PhoneNumber = juniorDetails.PhoneNumber,
                                    OperateType = Request.OperateType,
                                    SuspensionDays = Request.OperateType == LineOperateType.Deactivate ? 0 : suspensionDays
                                };

                                suspension = await _lineTempSuspensioRepository.Add(suspensiondataJunior);
                            }
                    catch (Exception ex)
                    {
                        // This remote error code triggers the deletion retry only for resumption.
                        // With a suspension request and this code, the exception is swallowed: the
                        // junior gets no record and the loop moves on to the next child.
                        if (ex is KSAException { Code: { } exCode } ksaEx && exCode.Equals(KSAExceptionCode.Huawei.Huawei_1211000163))
                        {
                            if (Request.OperateType == LineOperateType.Activate)
                            {
                                bool isDeleted = false;
                                // Each attempt waits 10 seconds before re-sending the deletion,
                                // and a successful attempt records the junior resumption.
                                while (retries <= MAX_RETRIES && !isDeleted)
                                {
                                    await Task.Delay(10000);
                                    try
                                    {
                                        await Post<ChangeSupplementaryOffering_Rsp, ChangeSupplementaryOfferingRspMsg>(
                                        "apiaccess/OfferingServices/OfferingServices",
                                        HuaweiMessageBuilder.DeleteSupplementaryOfferingMessage(juniorDetails.PhoneNumber, _appSettings.General.TempSuspensionOfferId));
                                        isDeleted = true;

                                        var suspensiondata = new LineTempSuspension
                                        {
                                            RequestDate = DateTime.UtcNow,
                                            clientId = juniorDetails.ClientId,
                                            PhoneNumber = juniorDetails.PhoneNumber,
                                            OperateType = Request.OperateType,
                                            SuspensionDays = Request.OperateType == LineOperateType.Deactivate ? 0 : suspensionDays
                                        };
                                        suspension = await _lineTempSuspensioRepository.Add(suspensiondata);
                                    }
                                    catch (Exception e)
                                    {
                                        retries++;
                                        if (retries >= MAX_RETRIES)
                                        {
                                            _logger.LogError(e, "Failed to call DeleteSupplementaryOfferingMessage after {Attempts} attempts.", retries);
                                            // The rethrown error leaves the junior loop and
                                            // reaches the outer catch block. If it carries the
                                            // same error code, that block retries deletion for the
                                            // parent line instead; otherwise it logs the error and
                                            // rethrows it.
                                            throw;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any other junior failure stops the remaining juniors and the
                            // parent's offering deletion. The outer catch then logs it a second
                            // time and rethrows.
                            _logger.LogError(ex, "Error occurred on {operatetype} mobile number : {request} : {message}",
                             Enum.GetName(typeof(LineOperateType), Request.OperateType), Request.PhoneNumber, ex.Message);

                            throw;
                        }
                    }
                            }
                        }
                }

                // The parent's suspension offering is deleted only after all junior lines are
                // handled, after a 10-second pause following the status change.
                if (Request.OperateType == LineOperateType.Activate)
                {
                    await Task.Delay(10000);

                    await Post<ChangeSupplementaryOffering_Rsp, ChangeSupplementaryOfferingRspMsg>(
                       "apiaccess/OfferingServices/OfferingServices",
                       HuaweiMessageBuilder.DeleteSupplementaryOfferingMessage(Request.PhoneNumber, _appSettings.General.TempSuspensionOfferId));
                }

                _logger.LogInformation("Huawie {operatetype} the line : {MobileNumber}",
                    Enum.GetName(typeof(LineOperateType), Request.OperateType),
                    JsonSerializer.Serialize(Request.PhoneNumber));

                // RequestDate is stored in UTC; the day counts elsewhere subtract it from local
                // DateTime.Now.
                var suspensionData = new LineTempSuspension
                {
                    RequestDate = DateTime.UtcNow,
                    clientId = client.Id,
                    PhoneNumber = Request.PhoneNumber,
                    OperateType = Request.OperateType,
                    SuspensionDays = Request.OperateType == LineOperateType.Deactivate ? 0 : suspensionDays
                };

                await _lineTempSuspensioRepository.Add(suspensionData);
            }
            catch (Exception ex)
            {
                // With this remote error code on a resumption, deletion of the parent's suspension
                // offering is retried and the resumption is recorded on success, so the method
                // returns normally. With this code on a suspension, the error is swallowed and
                // nothing is recorded.
                if (ex is KSAException { Code: { } exCode } ksaEx && exCode.Equals(KSAExceptionCode.Huawei.Huawei_1211000163))
                {
                    if (Request.OperateType == LineOperateType.Activate)
                    {
                        int retries = 0;
                        bool isDeleted = false;
                        while (retries <= MAX_RETRIES && !isDeleted)
                        {
                            // Every attempt, the first included, waits 10 seconds, so a full
                            // failure costs about 30 seconds before the error is rethrown.
                            await Task.Delay(10000);
                            try
                            {
                                await Post<ChangeSupplementaryOffering_Rsp, ChangeSupplementaryOfferingRspMsg>(
                                 "apiaccess/OfferingServices/OfferingServices",
                                 HuaweiMessageBuilder.DeleteSupplementaryOfferingMessage(Request.PhoneNumber, _appSettings.General.TempSuspensionOfferId));
                                isDeleted = true;

                                var suspensiondata = new LineTempSuspension
                                {
                                    RequestDate = DateTime.UtcNow,
                                    clientId = client.Id,
                                    PhoneNumber = Request.PhoneNumber,
                                    OperateType = Request.OperateType,
                                    SuspensionDays = Request.OperateType == LineOperateType.Deactivate ? 0 : suspensionDays
                                };
                                await _lineTempSuspensioRepository.Add(suspensiondata);
                            }
                            catch (Exception e)
                            {
                                retries++;
                                if (retries >= MAX_RETRIES)
                                {
                                    // After the third failed attempt the last deletion error is
                                    // logged with the attempt count and rethrown to the caller.
                                    _logger.LogError(e, "Failed to call DeleteSupplementaryOfferingMessage after {Attempts} attempts.", retries);
                                    throw;
                                }
                            }
                        }
                    }
                }
                else
                {
                    _logger.LogError(ex, "Error occurred on {operatetype} mobile number : {request} : {message}",
                        Enum.GetName(typeof(LineOperateType), Request.OperateType), Request.PhoneNumber, ex.Message);

                    throw;
                }
            }
        }

        /// <summary>
        /// When CachingEnableFreeCache is set, the entry is removed first, so every call reloads
        /// all plans from the repository. Otherwise the list is kept until either the absolute or
        /// the sliding expiry, both configured in days, runs out.
        /// </summary>
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            string cacheKey = CLIENT_PRIMARY_PLANS_KEY;
            if (_appSettings.General.CachingEnableFreeCache) _memoryCache.Remove(cacheKey);
            return await _memoryCache.GetOrCreateAsync(cacheKey, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));
                return await _primaryPlanRepository.GetAll();
            });
        }

        /// <summary>
        /// Builds the status shown to the client from the single latest stored operation; the
        /// remote API is not queried.
        /// </summary>
        public async Task<LineSuspensionStatusDto> GetStatus(string msisdn)
        {
            try
            {
                if (string.IsNullOrEmpty(msisdn)) throw new KSAException(KSAExceptionCode.Client.NoMobileNumberEntered);

                msisdn = msisdn.RemoveCountryCode();

                // A null result means the number was never suspended or resumed here, which leads
                // to the default active status below.
                var suspension = await _lineTempSuspensioRepository.GetLastStatus(msisdn);
                if (suspension != null)
                {
                    // A line whose last operation was a resumption counts 0 days. Otherwise the
                    // same rule as the suspension path applies: under 24 hours counts as 1 day,
                    // else whole days. For example, a suspension made 3 days and 5 hours ago gives
                    // 3 days and TotalFees of 3 × SuspensionFeesPerDay.
                    var totalDays = suspension.OperateType == LineOperateType.Activate ? 0 : (DateTime.Now - suspension.RequestDate).TotalHours < 24 ? 1 : (DateTime.Now - suspension.RequestDate).Days;

                    return new LineSuspensionStatusDto
                    {
                        IsActive = suspension.OperateType == LineOperateType.Deactivate ? false : true,
                        ActivationFees = _appSettings.General.ActivateSuspensionFees,
                        FeesPerDay = _appSettings.General.SuspensionFeesPerDay,
                        Days = totalDays,
                        TotalFees = totalDays * _appSettings.General.SuspensionFeesPerDay
                    };

                }

                // With no record, the line is reported active with zero days and zero fees, while
                // the configured fee rates are still returned.
                return new LineSuspensionStatusDto
                {
                    IsActive = true,
                    ActivationFees = _appSettings.General.ActivateSuspensionFees,
                    FeesPerDay = _appSettings.General.SuspensionFeesPerDay,
                    Days = 0,
                    TotalFees = decimal.Zero
                };
            }
            catch (Exception ex)
            {
                // Errors, including the missing-number exception, are logged with their message
                // and rethrown unchanged.
                _logger.LogError(ex, "Error occurred in return sim suspension status: {message}", ex.Message);
                throw;
            }
        }
    }
}
