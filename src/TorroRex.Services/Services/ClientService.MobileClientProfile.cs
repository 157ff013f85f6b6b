/*
 * Builds a client's mobile profile. It first checks gateway access and the input, then loads the
 * client. Unless the client is terminated, it matches the purchased primary and supplementary
 * offerings against cached plan lists, reads subscriber status for non-hybrid contract plans, and
 * resolves the SIM type, saving it to the MSISDN record when the profile lacks one. It then
 * gathers the ads flag, the pending junior blue id, the PIN hint and the primary line summary.
 * When a primary plan is found it sends a login event, and it returns all values in one
 * ClientProfileMobile.
 */
using Hangfire;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.ClientModels;
using TorroRex.Entities.API.Models.ClientModels.Mobile;
using TorroRex.Entities.API.Models.EsimInformation;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OrderModels;
using TorroRex.Entities.API.Models.SecurityPINModels;
using TorroRex.Entities.API.Models.T2Models;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.Customer;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public partial class ClientService : BaseService, IClientService
    {

        /// <summary>
        /// To Get Client Profile Information
        /// </summary>
        /// <param name="clientId">Client ID</param>
        /// <returns>Client Profile Information.</returns>
        public async Task<ClientProfileMobile> GetMobileClientProfile(int? clientId, int? primaryClientId, ServiceLanguage language)
        {
            // The gateway percentage check runs first, so a denied request fails before any
            // repository or remote call.
            if (!GatewayValidationAccess(_appSettings.GatewayPercentageAccess.ProfileAccess))
                throw new KSAException(KSAExceptionCode.GatwayAccess.NoAccess);


            // primaryClientId may be null, but clientId must have a value, because every lookup
            // below keys on it.
            if (!clientId.HasValue)
                throw new KSAException(KSAExceptionCode.General.LackOfInformation);


            var client = await _clientRepository.GetClientProfileInfo(clientId.Value).ConfigureAwait(false);

            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.ClientNotExist);


            if (!client.Nationality.HasValue)
                throw new KSAException(KSAExceptionCode.Client.ClientNationalityNotExist);

            // This is a second load of the same client through the generic Get, and only its
            // NationalityType is used, in the returned model.
            var clientInfo = await _clientRepository.Get(clientId.Value).ConfigureAwait(false);
            // These defaults are what a terminated client gets: no plans, a null SIM type, and
            // both subscriber flags false.
            bool isBlocked = false;
            SimType? simType = null;
            PrimaryPlan clientOfferingPrimary = null;
            var secondaryPlan = new List<SecondaryPlan>();
            bool IsT2AccountOnHold = false;
            bool IsT2AccountActive = false;
            bool? IsEnableAds = null;

            // Terminated clients skip every offering, subscriber and SIM lookup.
            if (client.Status != ClientStatus.Terminated)
            {
                var purchasedPrimaryOffering = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(client.RdbPhoneNumber.RemoveCountryCode()).ConfigureAwait(false);

                var purchasedSupplementaryOfferings = await _offeringHuaweiService.QueryPurchasedSupplementaryOfferings(client.RdbPhoneNumber.RemoveCountryCode()).ConfigureAwait(false);
                // FirstOrDefault gives a null plan when nothing is purchased or no cached plan has
                // a matching OfferingId.
                clientOfferingPrimary = (await GetCachedPrimaryPlans().ConfigureAwait(false)).Where(p => p.OfferingId == purchasedPrimaryOffering?.OfferingId).FirstOrDefault();
                if (purchasedSupplementaryOfferings.Any())
                {
                    // This keeps each cached secondary plan whose OfferingId is among the
                    // purchased ones, in cache order. For example, purchased {A, C} against cached
                    // {A, B, C} gives {A, C}.
                    secondaryPlan = (await GetCachedSecondaryPlans().ConfigureAwait(false)).Where(planOsuchOfferingId => purchasedSupplementaryOfferings.Select(p => p.OfferingId).Contains(planOsuchOfferingId.OfferingId)).ToList();
                }
                // The null-conditional makes a missing plan skip the subscriber query, as do
                // prepaid and hybrid plans.
                if (clientOfferingPrimary?.PaymentType == PaymentType.Contract && !clientOfferingPrimary.IsHybrid)
                {
                    var t2subInfo = await _subscriberHuaweiService.QuerySubInfo(client.RdbPhoneNumber.RemoveCountryCode()).ConfigureAwait(false);
                    // A Deactivated status counts as on hold and Active as active. Any other
                    // status, or a missing subscriber, leaves both flags false.
                    IsT2AccountOnHold = t2subInfo?.Subscriber != null && (SubscriberStatus)t2subInfo.Subscriber.SubStatus == SubscriberStatus.Deactivated;
                    IsT2AccountActive = t2subInfo?.Subscriber != null && (SubscriberStatus)t2subInfo.Subscriber.SubStatus == SubscriberStatus.Active;

                }

                var clientMsisdnInfo = await _clientMsisdnRepository.Get(client.Id).ConfigureAwait(false);



                // Any exception in SIM resolution, the remote lookup or the update is only logged
                // at trace level. simType keeps whatever value it had by then.
                try
                {
                    if (client.ClientMsisdnSimType == null)
                    {
                        // LatestSIMOrder takes precedence. Otherwise IsESIM == 1 gives Esim, and
                        // any other value, or a null response, gives physical.
                        SimType st = client.LatestSIMOrder.HasValue ? (SimType)client.LatestSIMOrder.Value : (await _simInfoService.GetSimInformation(client.RdbPhoneNumber).ConfigureAwait(false))?.IsESIM == 1 ? SimType.Esim : SimType.physical;
                        // Writing the type back, with the plan's payment type, lets later calls
                        // take the stored branch.
                        clientMsisdnInfo.SimType = simType = st;
                        clientMsisdnInfo.PaymentType = clientOfferingPrimary.PaymentType;
                        await _clientMsisdnRepository.Update(clientMsisdnInfo).ConfigureAwait(false);
                    }
                    else
                    {
                        // In this branch the value comes from the MSISDN record, not from the
                        // profile field that was checked.
                        simType = clientMsisdnInfo.SimType;
                    }

                }
                catch (Exception ex)
                {
                    _logger.LogTrace("Failed in sales app service in GetSimInformation", ex);
                }
            }
            // The ads check also runs for terminated clients. If it fails, IsEnableAds stays null.
            if (client?.RdbPhoneNumber != null)
            {
                try
                {
                    var enableAds = await _t2Service.CheckEnableAds(client.RdbPhoneNumber.RemoveCountryCode()).ConfigureAwait(false);
                    IsEnableAds = enableAds.IsEnabled;
                }
                catch (Exception ex)
                {
                    _logger.LogTrace("error while calling T2 to check enable ads ", ex);
                }

            }

            isBlocked = client.Status == ClientStatus.Terminated;

            // The pending junior blue log id is fetched only for a blue primary plan with a phone
            // number. In every other case it is null.
            var junBlueDashBoardId = clientOfferingPrimary?.IsBlue == true && client != null && !string.IsNullOrEmpty(client.RdbPhoneNumber) ?
                (await _juniorBlueLogRepository.GetByParentMSDIDN(client.RdbPhoneNumber.RemoveCountryCode(), BlueFlowStatus.Pending).ConfigureAwait(false))?.Id : null;
            // A blue primary plan counts as Hilal on its own. Otherwise any secondary plan flagged
            // IsHilalPlan makes it true.
            bool isHilalPlan = clientOfferingPrimary?.IsBlue == true ? true : secondaryPlan?.Any(o => o.IsHilalPlan) == true;
            var profileType = GetProfileType(clientOfferingPrimary);
            var pinhint = await _securityPINService.DecryptLastTwoDigits(client.SecurityPINLastTwoDigits).ConfigureAwait(false);
            // A missing primaryClientId or an id of 0 marks this line as primary. Any other id
            // marks it as additional.
            var currentLineRelationship = !primaryClientId.HasValue || primaryClientId == 0 ? CurrentLineRelationship.isPrimaryLine : CurrentLineRelationship.isAdditionalLine;

            var primaryLineProfileSummary = await GetPrimaryLineSummary(primaryClientId, clientId.Value).ConfigureAwait(false);

            //send adjust event login event with all parameters
            if (clientOfferingPrimary != null)
            {
                // The login event is sent only when a primary plan was found. Its eSIM flag is
                // true only for Esim, so a null simType counts as not eSIM.
                await _adjustService.SubmitEvent(new Entities.API.Models.Adjust.AdjustEventParameters
                (
                    AdjustEvent.Login,
                    clientOfferingPrimary.PaymentType,
                    clientOfferingPrimary.IsHybrid,
                    clientId ?? 0,
                    0,
                    simType == SimType.Esim,
                    client.RdbPhoneNumber.RemoveCountryCode()
                ));
            }

            return new Entities.API.Models.ClientModels.Mobile.ClientProfileMobile(
                client,
                clientOfferingPrimary,
                pinhint?.PINCodeHint,
                language,
                simType,
                currentLineRelationship,
                primaryLineProfileSummary,
                isHilalPlan,
                IsEnableAds,
                (byte)profileType,
                IsT2AccountOnHold,
                IsT2AccountActive,
                isBlocked,
                junBlueDashBoardId,
                false,
                clientInfo.NationalityType
        );

        }
    }
}
