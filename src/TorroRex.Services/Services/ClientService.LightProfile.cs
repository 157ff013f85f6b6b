/*
 * Builds a reduced client profile and lists a client's extra SIMs. GetLightClientProfile checks
 * gateway access, loads the stored profile, resolves the primary plan from the Huawei purchased
 * offering for active clients only, asks T2 whether ads are enabled, and decrypts the PIN hint
 * before assembling the result. A T2 failure does not fail the profile. GetActiveExtraSim prefers
 * the SIM information service's extra SIM list and marks each entry active by matching its MSISDN
 * against purchased-SIM orders. When that list is empty it falls back to the activated orders
 * alone, and any error yields an empty list.
 */
using Hangfire;
using Inetlab.SMPP;
using Inetlab.SMPP.Common;
using Inetlab.SMPP.PDU;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.ClientModels;
using TorroRex.Entities.API.Models.ClientModels.Mobile;
using TorroRex.Entities.API.Models.EsimInformation;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.SecurityPINModels;
using TorroRex.Entities.API.Models.T2Models;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using RestSharp;
using RestSharp.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Threading.Tasks;
using Wiry.Base32;
using static TorroRex.Entities.Enums.Customer.T2Enum;
using static TorroRex.Repositories.Repositories.ClientRepository;

namespace TorroRex.Services.Services
{
    public partial class ClientService : BaseService, IClientService
    {
        #region Client Profile
        public async Task<LightClientProfile> GetLightClientProfile(int? clientId, int? primaryClientId = null, ServiceLanguage language = ServiceLanguage.EN)
        {
            // This check runs before any repository call, so a refused gateway check throws 909003
            // without loading the profile.
            if (!GatewayValidationAccess(_config.GatewayPercentageAccess.ProfileAccess))
                throw new KSAException(KSAExceptionCode.GatwayAccess.GatwayAccess_909003);
            // A missing client id is reported as a header error, not a not-found error.
            if (clientId == null)
                throw new KSAException(KSAExceptionCode.WrongHeader);

            var profile = await _clientRepository.GetClientProfileInfo(clientId.Value);
            if (profile == null)
                throw new KSAException(KSAExceptionCode.ClientProfileNotFound);

            var nationality = profile.Nationality;
            if(nationality == null)
                throw new KSAException(KSAExceptionCode.NationalityRequired);

            PrimaryPlan primaryPlan = null;
            // Only active clients get a plan lookup. For other statuses primaryPlan stays null and
            // GetProfileType receives null.
            if (profile.Status == ClientStatus.Active)
            {
                PurchasedOfferingDTO response = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(profile.RdbPhoneNumber.RemoveCountryCode());
                var primaryOfferings = await GetCachedPrimaryPlans();
                // The offering id string is converted to an int to compare with CRMOfferingId. If
                // no cached plan matches, primaryPlan remains null.
                primaryPlan = primaryOfferings.Where(x => x.CRMOfferingId == Convert.ToInt32(response.offeringId)).FirstOrDefault();
            }

            bool? isT2Enabled = null;
            // The T2 call is optional. On failure it is logged at trace level and isT2Enabled
            // stays null instead of aborting the profile.
            try
            {
                var enableAdsCallResult = await _t2Service.CheckEnableAds(profile.RdbPhoneNumber.RemoveCountryCode());
                isT2Enabled = enableAdsCallResult.IsEnabled;
            }
            catch (Exception ex)
            {
                _logger.LogTrace($"error while calling T2 to check enable ads ", ex);
            }

            var profileType = GetProfileType(primaryPlan);

            // If the decrypt call returns null, the hint passed on is null through the
            // null-conditional access.
            var pinHintResponse = await _securityPINService.DecryptLastTwoDigits(profile.SecurityPINLastTwoDigits);

            // A primaryClientId of null or 0 gives Primary, while any other value (e.g. 57) gives
            // Dependent.
            var result = new LightClientProfile(profile, pinHintResponse?.PINCodeHint, (primaryClientId != null && primaryClientId != 0 ? CurrentLineRelationship.Dependent : CurrentLineRelationship.Primary), isT2Enabled, (byte)profileType);
            return result;
        }
        #endregion

        #region Extra Sims
        public async Task<List<SimDTO>> GetActiveExtraSim(int? clientId, string msisdn)
        {
            var sims = new List<SimDTO>();
            try
            {
                // The country code is stripped before validation, so the emptiness check and the
                // service lookup use the local number.
                msisdn = msisdn.RemoveCountryCode();

                // Validation exceptions thrown here are caught by the handler below, so callers
                // get an empty list rather than an error.
                if (!clientId.HasValue)
                    throw new KSAException(KSAExceptionCode.ClientIdRequired);

                if (string.IsNullOrEmpty(msisdn))
                    throw new KSAException(KSAExceptionCode.MSISDNCouldNotBeEmpty);

                var simInformation = await _simInfoService.GetSimInformation(msisdn);
                var extraSims = simInformation.extraSIMs.ToList();
                // An empty service list triggers the fallback. Only purchased orders whose
                // activation status is Activated are returned.
                if (extraSims.Count == 0)
                {
                    var simInformationDb = await _otoOrderRepository.GetClientPurchasedSims(clientId.Value, true);

                    if (simInformationDb.Count() > 0)
                    {
                        var result = simInformationDb.Where(x => x.ExtraSimActivationStatus == SimActivationStatus.Activated).ToList();
                        if (result != null && result.Any())
                        {
                            foreach (var x in result)
                            {
                                sims.Add(new SimDTO(x));
                            }
                        }
                    }
                }
                else if (extraSims != null && extraSims.Any())
                {
                    // Orders are loaded once and matched by MSISDN. Unlike the fallback, every
                    // service SIM is returned, and one without a matching activated order gets
                    // IsActive false.
                    var simInformationDb = await _otoOrderRepository.GetClientPurchasedSims(clientId.Value, true);
                    foreach (var sim in extraSims)
                    {
                        var matchingDbOrder = simInformationDb.FirstOrDefault(e => e.MSISDN == sim.MSISDN);
                        var item = new SimDTO(sim, clientId.Value, false)
                        {
                            IsActive = matchingDbOrder != null ? matchingDbOrder.ExtraSimActivationStatus == SimActivationStatus.Activated : false
                        };

                        sims.Add(item);
                    }
                }

                return sims;
            }
            catch (Exception ex)
            {
                // Every failure, including upstream and repository errors, is swallowed after
                // logging.
                _logger.LogTrace("Failed to get active extra sim", ex);

                // return empty list and log details
                return new List<SimDTO>();
            }
        }
        #endregion
    }
}
