/*
 * Private helpers of the number-portability service that deal with discount codes on orders and
 * with a cached plan list. A referral code applied to an order is recorded as used for a discount,
 * and its owner is told of the bonus by SMS and push notification. An order is checked for a promo
 * code first and then for an applied referral code. Primary plans are read through an in-memory
 * cache. Failures in the two code helpers are rethrown as a single KSAException code.
 */
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.ITGModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public partial class NumberPortabilityService : BaseService, INumberPortabilityService
    {
        /// <summary>
        /// Does nothing when no applied log exists for this order and code. Otherwise every field
        /// of the new log except ClientId, date and status is copied from the applied log.
        /// </summary>
        private async Task AddAppliedReferralLog(int orderId, string code, int clientId, ServiceLanguage language)
        {
            try
            {
                var log = await _ReferralCodeLogService.GetAppliedLogForOrder(orderId, code);

                if (log != null)
                {
                    // A new log is added, and the applied log itself is not changed here, so the
                    // order ends up with both entries.
                    await _referralLogRepository.Add(new ReferralCodeLog()
                    {
                        AddedDate = DateTime.UtcNow,
                        ClientId = clientId,
                        Msisdn = log.Msisdn,
                        RefferalCode = code,
                        OfferId = log.OfferId,
                        ReferredPrice = log.ReferredPrice,
                        ReferredDiscountAmount = log.ReferredDiscountAmount,
                        Status = ReferralCodeStatus.USED_FOR_DISCOUNT,
                        ReferredClientId = log.ReferredClientId,
                        ReferredClientMsisdn = log.ReferredClientMsisdn,
                        BonusBalance = log.BonusBalance,
                        OrderId = log.OrderId
                    });

                    string message = "";
                    string title = "";
                    // Any language other than English gets the Arabic text. The bonus is formatted
                    // with "0", so no decimals show; for example 25.00 appears as 25.
                    message = language == ServiceLanguage.English ?
                    "Your friend just joined Nova Tel using your referral code " + log.RefferalCode + " , and you've earned a bonus of " + log.BonusBalance.ToString("0") + " SAR! Thank you for sharing." :
                    " لقد انضم صديقك للتو إلى نوفا تل باستخدام رمز الإحالة الخاص بك " + log.RefferalCode + " وقد حصلت على مكافأة بقيمة " + log.BonusBalance.ToString("0") + " شكرًا لمشاركتك! ريال سعودي .";

                    title = language == ServiceLanguage.English ? "You have earned a bonus 🎉" : " لقد حصلت على مكافأة 🎉";

                    // Both language branches set text, so in practice only the SMS setting decides
                    // whether an SMS goes out.
                    if (!string.IsNullOrEmpty(message) && AppSettings.General.SMSSendingEnable)
                    {
                        await _smsService.Send(log.Msisdn, message);
                    }

                    PushNotificationRequest PushNotification = new PushNotificationRequest()
                    {
                        msisdn = log.Msisdn,
                        content = message,
                        title = title
                    };
                    // The push notification is sent whether or not SMS sending is enabled.
                    await _iTGService.SendPushNotification(PushNotification);
                }

            }
            catch (Exception ex)
            {
                // Any failure, including one from SMS or push, surfaces as this code without the
                // original exception.
                throw new KSAException(KSAExceptionCode.AcquisitionPromoCode.AcquisitionPromoCode_012);
            }
        }

        /// <summary>
        /// Returns 1 with an AcquisitionPromoCodeLog, 2 with a ReferralCodeLog, or 0 with null.
        /// Callers cast the object according to codeType. A promo log wins when both kinds exist.
        /// </summary>
        private async Task<(int codeType, object applyLog)> OrderHasDiscountCode(int orderId)
        {
            try
            {
                int codeType = 0; 

                AcquisitionPromoCodeLog promoCodeLog = await _PromoLogRepository.GetPromoLogByOrder(orderId);
                if (promoCodeLog != null)
                {
                    codeType = 1;
                    return (codeType, promoCodeLog);
                }

                // Only referral logs in the APPLIED status are matched.
                ReferralCodeLog referralCodeLog = await _referralLogRepository.Get(orderId, (int)ReferralCodeStatus.APPLIED);
                if (referralCodeLog != null)
                {
                    codeType = 2;
                    return (codeType, referralCodeLog);
                }

                return (codeType, null);
            }
            catch (Exception ex)
            {
                throw new KSAException(KSAExceptionCode.AcquisitionPromoCode.AcquisitionPromoCode_012);
            }
        }

        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            var cacheKey = CLIENT_PRIMARY_PLANS_KEY;
            // When this setting is true, the entry is dropped on every call, so each call reloads
            // the plans from the repository.
            if (AppSettings.General.CachingEnableFreeCache)
                _cache.Remove(cacheKey);

            return await _cache.GetOrCreateAsync(cacheKey, async entry =>
            {
                // The entry expires after whichever limit is reached first: the absolute lifetime
                // or the sliding idle time, both set in days.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(AppSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(AppSettings.General.cachingSlidingExpirationDays));
                return await _primaryPlanRepository.GetAll();
            });
        }
    }
}
