/*
 * Imports per-number referral discount records from an uploaded Excel sheet and works out the
 * discount percentage for a number. Upload writes each valid row through the repository, then
 * evicts the cached client-info list so the next lookup reloads it. GetDiscountPercentage reads
 * that cached list first. When the result is zero, it falls back to default referral offers
 * matched on the payment type of the number's purchased primary offering. Both cached lists live
 * in IMemoryCache under fixed keys, with absolute and sliding expiry given in days by
 * configuration.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Entities.API.Models.HuaweiModels;

namespace TorroRex.Services.Services
{
    public class ClientReferralCodeInfoService : BaseService, IClientReferralCodeInfoService
    {
        private readonly IClientReferralCodeInfoRepository _codeRepository;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly IReferralCodeOffersRepository _referralOffer;
        /// <summary>
        /// Resolved by the same accessor as _codeRepository; this one feeds the cached client-info
        /// list, while Upload queries and writes through _codeRepository.
        /// </summary>
        private readonly IClientReferralCodeInfoRepository _clientReferralCode;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IReferralCodeOffersRepository _referralOffersRepository;
        public ClientReferralCodeInfoService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _codeRepository = serviceProvider.GetClientReferralCodeInfoRepository();
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _referralOffer = serviceProvider.GetReferralCodeOffersRepository();
            _clientReferralCode = serviceProvider.GetClientReferralCodeInfoRepository();
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
            _referralOffersRepository = serviceProvider.GetReferralCodeOffersRepository();
        }
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";
        /// <summary>
        /// Upload removes this key after every added record, so GetCachedClientOffers reloads from
        /// the repository on its next call.
        /// </summary>
        private const string MGM_CLIENT_INFO_KEY = "MGMClientInfo:MGMClientInfo-all";
        /// <summary>
        /// Returns only the skipped rows as (number, reason) pairs; a row is skipped if its number
        /// already has a record, has no client, lacks discount fields or has a non-integer
        /// percentage.
        /// </summary>
        public async Task<List<KeyValuePair<string, string>>> Upload(IFormFile file)
        {
            List<ClientReferralCodeInfo> result = new List<ClientReferralCodeInfo>();
            try
            {
                List<KeyValuePair<string, string>> skippedRecords = new List<KeyValuePair<string, string>>();
                List<IXLRow> rows;
                using (Stream stream = file.OpenReadStream())
                {
                    // The rows are copied into a list before the stream is disposed, so the loop
                    // below no longer needs the file.
                    rows = new XLWorkbook(stream).Worksheets.First().Rows().ToList();
                }
                // rowno marks the header: the first iteration only sets it to 2, so sheet row 1 is
                // never imported.
                int rowno = 1;
                foreach (IXLRow row in rows)
                {
                    if (rowno != 1)
                    {
                        var checkBreak = row.Cell(1).Value.ToString();
                        // A blank column A ends the import with break, not continue. With a header
                        // and rows 2 to 5 where row 3 is blank, only row 2 is processed.
                        if (string.IsNullOrWhiteSpace(checkBreak) || string.IsNullOrEmpty(checkBreak))
                        {
                            break;
                        }

                        // Columns A to E hold number, plan offering id, discount offer id,
                        // discount percentage and free units, each trimmed.
                        string clientMisdn = row.Cell(1).Value.ToString().Trim();
                        string planOfferId = row.Cell(2).Value.ToString().Trim();
                        string discountOfferId = row.Cell(3).Value.ToString().Trim();
                        string discountPercentage = row.Cell(4).Value.ToString().Trim();
                        string freeUnits = row.Cell(5).Value.ToString().Trim();

                        // Any existing record for the number skips the row, even if the other
                        // columns differ.
                        bool checkMsisdn = (await _codeRepository.Get(clientMisdn)).Count() > 0;
                        if (checkMsisdn == true)
                        {
                            skippedRecords.Add(new KeyValuePair<string, string>(clientMisdn, "already exists"));
                            continue;
                        }

                        PrimaryPlan offeringInfo = null;

                        ClientMsisdn clientMsisdn = await _clientMsisdnRepository.GetByBrireroNumber(clientMisdn);

                        // A blank plan offering id leaves offeringInfo null, so both PrimaryPlanId
                        // and PrimaryOfferingId are stored as null.
                        if (!string.IsNullOrEmpty(planOfferId))
                        {
                            offeringInfo = await _primaryPlanRepository.GetByOfferingId(planOfferId, false);
                        }
                        if (clientMsisdn == null)
                        {
                            skippedRecords.Add(new KeyValuePair<string, string>(clientMisdn, "Client MSISDN not found"));
                            continue;
                        }
                        if(string.IsNullOrEmpty(discountOfferId)|| string.IsNullOrEmpty(discountPercentage))
                        {
                            skippedRecords.Add(new KeyValuePair<string, string>(clientMisdn, "Discount field is empty"));
                            continue;
                        }
                        // The percentage must parse as a whole number. For example, "12.5" or
                        // "abc" skips the row.
                        if (!int.TryParse(discountPercentage, out int discountPercentageValue))
                        {
                            skippedRecords.Add(new KeyValuePair<string, string>(clientMisdn, "Discount percentage is invalid"));
                            continue;
                        }
 
                        ClientReferralCodeInfo clientCodeInfo = new()
                        {
                            AddedDate = DateTime.UtcNow,
                            ClientId = clientMsisdn.ClientId,
                            Msisdn = clientMisdn,
                            PrimaryOfferingId = string.IsNullOrEmpty(planOfferId) ? null : planOfferId,
                            DiscountPercentage = discountPercentageValue,
                            MsisdnId = clientMsisdn.Id,
                            PrimaryPlanId = offeringInfo == null ? null : offeringInfo.Id,
                            DiscountOfferId = discountOfferId
                        };
                        await _codeRepository.Add(clientCodeInfo);
                        // The cache is evicted after each insert, not once at the end, so lookups
                        // running during a long upload still see new records.
                        _memoryCache.Remove(MGM_CLIENT_INFO_KEY);
                        result.Add(clientCodeInfo);
                        offeringInfo = null;
                    }
                    else
                    {
                        rowno = 2;
                    }
                }
                return skippedRecords;
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// A single record for the number wins regardless of the offering id. With several records,
        /// only the one whose PrimaryOfferingId equals primaryOfferingId counts. For example,
        /// records for X with offering A at 10 and B at 20: B gives 20, while C gives 0 and falls
        /// through.
        /// </summary>
        public async Task<int> GetDiscountPercentage(string msisdn, string primaryOfferingId)
        {
            var discountPercentage = 0;
            var cachedClientOffers = await GetCachedClientOffers();
            if (cachedClientOffers is not null && cachedClientOffers.Any())
            {
                var clientOffers = cachedClientOffers.Where(a => a.Msisdn == msisdn).ToList();
                if (clientOffers.Any())
                {
                    if (clientOffers.Count == 1)
                    {
                        discountPercentage = clientOffers.First().DiscountPercentage;
                    }
                    else
                    {
                        var clientFilteredOffer = clientOffers.FirstOrDefault(p => p.PrimaryOfferingId == primaryOfferingId);
                        if (clientFilteredOffer is not null)
                        {
                            discountPercentage = clientFilteredOffer.DiscountPercentage;
                        }
                    }
                }
            }

            // A stored discount of 0 is treated the same as no match. The fallback calls the
            // external offering service and can throw.
            if (discountPercentage == 0)
            {
                discountPercentage = await GetDiscountFromReferralOffers(msisdn);
            }

            return discountPercentage;
        }
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            var key = CLIENT_PRIMARY_PLANS_KEY;
            // When CachingEnableFreeCache is set, the entry is removed first, so every call
            // reloads all primary plans from the repository.
            if (_config.General.CachingEnableFreeCache)
            {
                _memoryCache.Remove(key);
            }

            return await _memoryCache.GetOrCreateAsync(key, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));
                return await _primaryPlanRepository.GetAll();
            });
        }
        /// <summary>
        /// This has no config-driven removal; the list refreshes only on expiry or Upload's
        /// eviction.
        /// </summary>
        private async Task<IEnumerable<ClientReferralCodeInfo>> GetCachedClientOffers()
        {
            var key = MGM_CLIENT_INFO_KEY;
            return await _memoryCache.GetOrCreateAsync(key, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));
                return await _clientReferralCode.GetAll();
            });
        }
        /// <summary>
        /// Finds the number's purchased primary offering, maps it to a cached primary plan by
        /// OfferingId, and then takes the discount of a default referral offer with that plan's
        /// payment type.
        /// </summary>
        public async Task<int> GetDiscountFromReferralOffers(string msisdn)
        {

            PurchasedOfferingDTO mgmServiceNumberPrimaryOffer = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(msisdn);

            IEnumerable<PrimaryPlan> primaryPlans = await GetCachedPrimaryPlans();

            // If the service returns null, the null-conditional gives a null offering id, which
            // matches only a plan whose OfferingId is null.
            PrimaryPlan serviceNumberPrimaryPlan = primaryPlans.FirstOrDefault(p => p.OfferingId == mgmServiceNumberPrimaryOffer?.OfferingId);
            if (serviceNumberPrimaryPlan is null)
            {
                // A number whose offering has no known primary plan ends in a KSAException rather
                // than a zero discount.
                throw new KSAException(KSAExceptionCode.Offer_Service_NumberHasNoPrimaryOffer);
            }


            // Referral offers are read from the repository on every call, uncached. FirstOrDefault
            // on the selected ints returns 0 when no default offer has that payment type.
            var defaultOffers = (await _referralOffersRepository.GetAll()).Where(a => a.PaymentType == serviceNumberPrimaryPlan.PaymentType && a.IsDefault).Select(a => a.DiscountPercentage);
            return defaultOffers.FirstOrDefault();
        }


    }
}
