/*
 * Gives typed lookups for promo-code, referral, logging, picked-number, disposable-domain and
 * retention-offer repositories and services, as extension methods on IServiceProvider in one part
 * of the partial ServiceExtensions class. Each method is a single call to GetRequiredService for
 * one interface, so callers get a typed instance without writing the generic call themselves. No
 * state is kept here. Which implementation comes back, and how long it lives, depends wholly on
 * how the container registered each interface.
 */
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Services.Contracts;
using System;

namespace TorroRex.Services.Base
{
    public static partial class ServiceExtensions
    {
        /// <summary>
        /// Resolves through GetRequiredService, which throws InvalidOperationException instead of
        /// returning null when the interface is not registered, so a missing registration fails at
        /// the call site; every method in this class resolves the same way.
        /// </summary>
        public static IPromoCodeBatchRepository GetPromoCodeBatchRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IPromoCodeBatchRepository>();
        }

        /// <summary>
        /// Call this on the provider of the current scope if the interface is registered as scoped;
        /// resolving a scoped registration from the root provider either keeps the instance alive
        /// for the whole application or throws when scope validation is on.
        /// </summary>
        public static IPromoCodeBatchPlanRepository GetPromoCodeBatchPlanRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IPromoCodeBatchPlanRepository>();
        }

        public static IPromoCodeRepository GetPromoCodeRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IPromoCodeRepository>();
        }

        public static IPromoCodePoolRepository GetPromoCodePoolRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IPromoCodePoolRepository>();
        }

        public static IPromoCodePoolPlanRepository GetPromoCodePoolPlanRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IPromoCodePoolPlanRepository>();
        }

        public static IDingInternatationalTransferRepository GetDingInternatationalTransferRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IDingInternatationalTransferRepository>();
        }

        public static IBlueIDsTicketsRepository GetBlueIDsTicketsRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IBlueIDsTicketsRepository>();
        }

        /// <summary>
        /// Some lookups here return services rather than repositories; the path is identical, and
        /// only the requested interface differs.
        /// </summary>
        public static IVideoAPIService GetVideoAPIService(this IServiceProvider services)
        {
            return services.GetRequiredService<IVideoAPIService>();
        }
        public static IPrirenoCustomerLogRepository GetPrirenoCustomerLogRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IPrirenoCustomerLogRepository>();
        }

        public static IJuniorBlueLogRepository GetJuniorBlueLogRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IJuniorBlueLogRepository>();
        }

        public static IDeepLinkingLogRepository GetDeepLinkingLogRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IDeepLinkingLogRepository>();
        }

        public static IReferralCodeBonusRepository GetReferralCodeBonusRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IReferralCodeBonusRepository>();
        }

        public static IReferralCodeLogRepository GetReferralCodeLogRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IReferralCodeLogRepository>();
        }

        public static IReferralCodeOffersRepository GetReferralCodeOffersRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IReferralCodeOffersRepository>();
        }

        public static IReferralCodeTermsRepository GetReferralCodeTermsRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IReferralCodeTermsRepository>();
        }
        public static IClientReferralCodeInfoRepository GetClientReferralCodeInfoRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IClientReferralCodeInfoRepository>();
        }

        public static IPickedMsisdnLogRepository GetPickedMsisdnLogRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IPickedMsisdnLogRepository>();
        }

        /// <summary>
        /// Repeated calls on one provider return the same instance for singleton or scoped
        /// registrations and a new one each time for transient ones, so callers should not assume
        /// they get a fresh validator.
        /// </summary>
        public static IPickedNumberValidatorService GetPickedNumberValidatorService(this IServiceProvider services)
        {
            return services.GetRequiredService<IPickedNumberValidatorService>();
        }

        public static IDisposableDomainRepository GetDisposableDomainRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IDisposableDomainRepository>();
        }
        /// <summary>
        /// The disposable-domain repository and service are resolved separately; calling one of
        /// these methods does not resolve the other here.
        /// </summary>
        public static IDisposableDomainService GetDisposableDomainService(this IServiceProvider services)
        {
            return services.GetRequiredService<IDisposableDomainService>();
        }


        public static ISegmentRetentionOfferRepository GetSegmentRetentionOfferRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<ISegmentRetentionOfferRepository>();
        }

        /// <summary>
        /// As with every lookup in this class, a null provider makes GetRequiredService throw
        /// ArgumentNullException before any resolution is tried.
        /// </summary>
        public static IRetentionOfferSubscriptionRepository GetRetentionOfferSubscriptionRepository(this IServiceProvider services)
        {
            return services.GetRequiredService<IRetentionOfferSubscriptionRepository>();
        }
    }
}
