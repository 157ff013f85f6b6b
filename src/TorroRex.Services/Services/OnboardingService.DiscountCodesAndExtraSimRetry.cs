/*
 * Looks up which discount code an onboarding order used, records and announces referral bonuses,
 * caches the primary-plan list, and retries failed extra-SIM activations. OrderHasDiscountCode
 * checks promo logs before referral logs. AddAppliedReferralLog turns an applied referral into a
 * bonus-earned record and notifies the referrer by SMS and push. RetryExtraSimActivation goes
 * through failed extra-SIM orders one at a time. For each it activates the SIM, creates a client
 * for its number and links that client as a secondary line of the main order's client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using FirebaseAdmin.Messaging;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Org.BouncyCastle.Crypto.Paddings;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.CommitmentModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.ITGModels;
using TorroRex.Entities.API.Models.OnboardingModels;
using TorroRex.Entities.API.Models.PaymentModels;
using TorroRex.Entities.API.Models.SecondaryLineModels;
using TorroRex.Entities.API.Models.SematiModels;
using TorroRex.Entities.API.Models.SematiModels.IndividualService;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.InventoryServices;
using TorroRex.Entities.Database.Models.OrderServices;
using TorroRex.Entities.Database.Models.Semati.IndividualService;
using TorroRex.Entities.Database.Models.XMLResponses.CustomerServices;
using TorroRex.Entities.Database.Models.XMLResponses.SubscriberServices;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public partial class OnboardingService : BaseService, IOnboardingService
    {
        private async Task AddAppliedReferralLog(int orderId, string code, int clientId, ServiceLanguage language)
        {
            try
            {
                // If no applied log exists for this order and code, nothing is written or sent.
                var log = await _ReferralCodeLogService.GetAppliedLogForOrder(orderId, code);
                if (log != null)
                {
                    // A new row with status BonusEarned copies the referrer, offer, price,
                    // discount, referred client and bonus from the applied log; the applied row is
                    // not modified here.
                    await _referralLogRepository.Add(new ReferralCodeLog()
                    {
                        AddedDate = DateTime.UtcNow,
                        ClientId = log.ClientId,
                        Msisdn = log.Msisdn,
                        RefferalCode = code,
                        OfferId = log.OfferId,
                        ReferredPrice = log.ReferredPrice,
                        ReferredDiscountAmount = log.ReferredDiscountAmount,
                        Status = ReferralCodeStatus.BonusEarned,
                        ReferredClientId = log.ReferredClientId,
                        ReferredClientMsisdn = log.ReferredClientMsisdn,
                        BonusBalance = log.BonusBalance,
                        OrderId = log.OrderId
                    });

                    string message = "";
                    string title = "";
                    // The bonus is formatted with no decimals, so a BonusBalance of 25.4 reads as
                    // 25 in both languages.
                    message = language == ServiceLanguage.English
                        ? "Your friend just joined Falcon Telecom using your referral code " + log.RefferalCode +
                          " , and you've earned a bonus of " + log.BonusBalance.ToString("0") +
                          " SAR! Thank you for sharing."
                        : " لقد انضم صديقك للتو إلى فالكون تيليكوم باستخدام رمز الإحالة الخاص بك " +
                          log.RefferalCode + " وقد حصلت على مكافأة بقيمة " + log.BonusBalance.ToString("0") +
                          " شكرًا لمشاركتك! ريال سعودي .";
                    title = language == ServiceLanguage.English ? "You have earned a bonus 🎉" : " لقد حصلت على مكافأة 🎉";

                    // SMS depends on the global flag, while the push notification below is sent
                    // either way.
                    if (!string.IsNullOrEmpty(message) && General.SMSSendingEnable)
                    {
                        await _smsService.Send(log.Msisdn, message);
                    }

                    var notification = new PushNotificationRequest
                    {
                        msisdn = log.Msisdn,
                        content = message,
                        title = title
                    };
                    await _iTGService.SendPushNotification(notification);
                }
            }
            catch (Exception)
            {
                // Any failure, including one in the SMS or push call after the row was added, is
                // reported as ReferralCode_002, so the bonus row can already exist when this is
                // thrown.
                throw new KSAException(KSAExceptionCode.ReferralCode.ReferralCode_002);
            }
        }
        
        private async Task<(int, object)> OrderHasDiscountCode(int orderId)
        {
            try
            {
                var codeType = 0;
                // Promo codes take precedence: an order with both a promo log and an applied
                // referral log yields (1, promo log).
                AcquisitionPromoCodeLog codeLog = await _PromoLogRepository.GetPromoLogByOrder(orderId);
                if (codeLog != null)
                {
                    codeType = 1;
                    return (codeType, codeLog);
                }

                ReferralCodeLog refLog = await _referralLogRepository.Get(orderId, (int) PromoCodeStatus.Applied);
                if (refLog != null)
                {
                    codeType = 2;
                    return (codeType, refLog);
                }

                // (0, null) means no code; callers must cast the object by the type number (1
                // promo log, 2 referral log).
                return (codeType, null);
            }
            catch (Exception)
            {
                throw new KSAException(KSAExceptionCode.AcquisitionPromoCode.AcquisitionPromoCode_012);
            }
        }
        
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            var key = CLIENT_PRIMARY_PLANS_KEY;
            // With the free-cache flag on, the entry is dropped first, so every call reloads the
            // plans from the repository.
            if (General.CachingEnableFreeCache)
                _cache.Remove(key);

            return await _cache.GetOrCreateAsync(key, async entry =>
            {
                // The entry expires at the absolute limit, or earlier if it goes unread for the
                // sliding period.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(General.cachingSlidingExpirationDays));

                return await _primaryPlanRepository.GetAll();
            });
        }

        public async Task RetryExtraSimActivation()
        {
            _logger.LogTrace("Retry Extra-SIM Activation Recurring Job Started..");

            // The lookback window in days comes from configuration.
            var extraSimsOrder = await _extraSimOtoOrder.GetFailedExtraSims(_config.Huawei.MultiSIMCheckNumberOfDays);
            _logger.LogTrace(string.Format("Found {0} Extra-SIM Failed while activation.", extraSimsOrder?.Count()));

            foreach (var failedSimOrder in extraSimsOrder)
            {
                var mainOrder = await _otoOrderRepository.Find(failedSimOrder.OtoOrderId);

                //Activate All Extra Sim 
                await _clientService.ActivateExtraSims(new[] { failedSimOrder }, null, null, null, null);
                // A new client is created for the extra SIM's number only after its activation
                // call returns.
                var newClient = await _clientService.AddNewClient(failedSimOrder.Msisdn);

                //Create Secondary Line
                var line = new SecondaryLineRequest()
                {
                    MSISDN = failedSimOrder.Msisdn,
                    NickName = failedSimOrder.Msisdn
                };

                // The new client becomes a secondary line under the main order's client, nicknamed
                // with its own number; an exception here or above ends the loop and leaves later
                // orders unprocessed in this run.
                await _secondaryLineService.AddSecondaryLine(newClient.ClientId, mainOrder.ClientId, line);
            }
        }

    }
}
