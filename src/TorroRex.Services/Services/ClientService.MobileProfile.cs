

/*
 * Builds a client's mobile profile. After the access and existence checks, an active client's SIM
 * type is taken from the stored MSISDN record, else from the latest new-SIM order, else from live
 * SIM information, and any value found that way is written back to the record. The purchased
 * primary offering is then matched against the cached primary plans, and a failure there is logged
 * without stopping the profile. Four further lookups run concurrently, and GetPrimaryLineSummary
 * adds primary-line details when a primaryClientId is supplied.
 */
using Google.Apis;

using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using Newtonsoft.Json;

using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.ClientModels.Mobile;
using TorroRex.Entities.API.Models.EsimInformation;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.SecurityPINModels;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;

using Client = TorroRex.Entities.Database.Models.Client;


namespace TorroRex.Services.Services
{
    public partial class ClientService : BaseService, IClientService
    {
        public async Task<ClientProfileMobile> GetMobileProfile(int? clientId, int? primaryClientId, ServiceLanguage language)
        {
            // The gateway percentage check runs before argument validation, so a denied call fails
            // even when clientId is null.
            if (!GatewayValidationAccess(base._config.GatewayPercentageAccess.ProfileAccess))
                throw new KSAException(KSAExceptionCode.GatwayAccess.AccessDenied);

            if (!clientId.HasValue)
                throw new KSAException(KSAExceptionCode.General.ClientIdNull);

            var isProfileLoaded = false;

            // A missing client row is reported as an inactive client, not as a not-found error.
            var client = await _clientRepository.Find(clientId.Value);
            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.InActiveClient);

            var nationality = await _nationalityRepository.Find(client.Nationality);
            if (nationality == null)
                throw new KSAException(KSAExceptionCode.Client.NationalityNotFound);

            SimType? simType = null;

            PrimaryPlan primaryPlan = null;
            var isOffline = false;
            var isDataFound = false;
            // Only active clients get SIM and plan resolution; for any other status simType and
            // primaryPlan stay null and the profile type comes from a null plan.
            if (client.Status == ClientStatus.Active)
            {
                isProfileLoaded = true;
                var clientMsisdn = await _clientMsisdnRepository.Get(client.Id);
                // The loaded client entity takes its PhoneNumber from the MSISDN record, and later
                // calls use that number with the country code removed.
                client.PhoneNumber = clientMsisdn.PhoneNumber;

                try
                {
                    if (clientMsisdn.SimType.HasValue)
                    {
                        simType = clientMsisdn.SimType;
                    }
                    else
                    {
                        // This branch runs only when no SIM type is stored, and writing the result
                        // back lets later calls take the first branch.
                        var latestSimOrder = await _otoOrderRepository.GetClientsLatestSIMOrder(clientId.Value, client.PhoneNumber.RemoveCountryCode(), OrderType.NewSim);
                        if (latestSimOrder != null)
                        {
                            simType = latestSimOrder.SimType;
                            clientMsisdn.SimType = simType;
                            await _clientMsisdnRepository.Update(clientMsisdn);
                        }
                        else
                        {
                            var simInformation = await _simInfoService.GetSimInformation(client.PhoneNumber);
                            if (simInformation != null)
                            {
                                // An IsESIM value of 1 maps to ESim; any other value maps to
                                // Physical.
                                simType = simInformation.IsESIM == 1 ? SimType.ESim : SimType.Physical;
                                clientMsisdn.SimType = simType;
                                await _clientMsisdnRepository.Update(clientMsisdn);
                            }
                        }
                    }

                    var purchasedOffering = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(client.PhoneNumber.RemoveCountryCode());
                    var primaryPlans = await GetCachedPrimaryPlans();
                    // The null-conditional lets a null offering through without throwing;
                    // FirstOrDefault leaves primaryPlan null when nothing matches.
                    primaryPlan = primaryPlans.Where(p => p.OfferingId == purchasedOffering?.OfferingId).FirstOrDefault();

                }
                catch (Exception ex)
                {
                    // Any failure in SIM or plan resolution ends here, so the profile keeps
                    // whatever simType was set before the failure and may have no plan.
                    _logger.LogError($"Exception in Get Mobile Profile", JsonConvert.SerializeObject(ex));
                }
            }
            // isProfileLoaded is true on every path that reaches the return.
            isProfileLoaded = true;
            
            var profileType = GetProfileType(primaryPlan);

            // These four tasks start without being awaited so they run concurrently; WhenAll waits
            // for all of them, and the awaits that follow only read finished results.
            var clientLastPassword = _securityPINService.GetLastTwoDigits(clientId.Value);
            var clientActiveExtraSimDetails = _otoOrderRepository.GetClientsLatestInactiveExtraSimOrder(clientId.Value);
            var simReplacementDetail = _otoOrderRepository.GetClientLastSimReplacementOrderID(clientId.Value);
            var promissoryNote = _promissoryNoteRepository.GetByClientId(clientId.Value , PromissoryNoteStatus.Active);
            await Task.WhenAll(clientLastPassword, clientActiveExtraSimDetails, simReplacementDetail,promissoryNote);
            var hasPassword = await clientLastPassword;
            var extraSimDetail = await clientActiveExtraSimDetails;
            // Only the Id of the replacement order is kept, and it is null when no order is found.
            var simReplacementDetailId = (await simReplacementDetail)?.Id;
            var promissoryDetail = await promissoryNote;
            // The relationship is Dependent whenever a primaryClientId is supplied, without
            // checking any secondary-line record.
            var currentLineRelationship = primaryClientId.HasValue ? CurrentLineRelationship.Dependent : CurrentLineRelationship.None;

            return new ClientProfileMobile(
                client, primaryPlan, nationality, hasPassword?.PINCodeHint, extraSimDetail?.OrderId, simReplacementDetailId, language, simType, promissoryDetail != null, currentLineRelationship,
                await GetPrimaryLineSummary(primaryClientId, clientId.Value), (byte)profileType, isOffline , isDataFound, isProfileLoaded, _config.General.showClientPopup);
        }

        /// <summary>
        /// Returns null when primaryClientId is absent; otherwise returns a summary whose fields
        /// are filled only as far as each lookup succeeds.
        /// </summary>
        public async Task<PrimaryLineSummary> GetPrimaryLineSummary(int? primaryClientId, int secondaryClientId)
        {
            PrimaryLineSummary primarySummary = null;

            if (primaryClientId.HasValue)
            {
                primarySummary = new PrimaryLineSummary();
                // A missing MSISDN for the primary line leaves its number and type unset, but the
                // nickname lookup still runs.
                var primaryLineMsisdn = await _clientMsisdnRepository.Get(primaryClientId.Value);
                if (primaryLineMsisdn != null)
                {

                    primarySummary.PrimaryLineMsisdn = primaryLineMsisdn.PhoneNumber;
                    try
                    {

                        var primayOfferingOfPrimaryClient = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(primaryLineMsisdn.PhoneNumber.RemoveCountryCode());
                        var primaryPlans = await GetCachedPrimaryPlans();
                        var primaryPlanOfPrimaryClient = primaryPlans.Where(p => p.OfferingId == primayOfferingOfPrimaryClient?.OfferingId).FirstOrDefault();

                        // The plan is matched the same way as in GetMobileProfile; on failure
                        // PrimaryLineType keeps its default value.
                        primarySummary.PrimaryLineType = (byte)GetProfileType(primaryPlanOfPrimaryClient);

                    }
                    catch
                    {
                        // ignored as the dependent would not need to be blocked if didnt fetch the primaryPlan of primary numbr
                    }


                }

                // The nickname comes from the secondary-line record keyed by both client ids; when
                // there is no record, NickName stays unset.
                var secondaryLinesDetails = await _secondaryLineRepository.Get(primaryClientId.Value, secondaryClientId);
                if (secondaryLinesDetails != null)
                {
                    primarySummary.NickName = secondaryLinesDetails.NickName;
                }
            }
            return primarySummary;
        }
    }
}
