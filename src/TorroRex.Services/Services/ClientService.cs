/*
 * Handles client-facing account queries and updates: guest status lookup, listing purchased and
 * extra SIMs, basic profile data, password-reset tokens, phone-number resolution, extra-SIM and
 * junior-SIM eligibility, and a retry pass for failed extra-SIM activations. Phone numbers have
 * their country code stripped with RemoveCountryCode before they reach the repositories or the
 * Huawei offering and customer services. A number's plan is found by asking the offering service
 * for its purchased primary offering and matching that OfferingId against GetCachedPrimaryPlans.
 * GetMyExtraSIMs builds on GetClientPurchasedSimList, and GetDefaultPhoneNumber builds on
 * GetPhoneNumber.
 */
using Hangfire;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.API.Models.ClientModels;
using TorroRex.Entities.API.Models.ClientModels.Mobile;
using TorroRex.Entities.API.Models.EsimInformation;
using TorroRex.Entities.API.Models.ExtraSimModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OTOModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.API.Models.PaymentModels.Responses;
using TorroRex.Entities.API.Models.PlanModels.Mobile;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.Customer;
using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Services.Contracts.Semati;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public partial class ClientService : BaseService, IClientService
    {
        /// <summary>
        /// Mutates the given client in place and returns the same instance; a null plan, or a
        /// non-hybrid plan that is neither prepaid nor postpaid, leaves the client unchanged.
        /// </summary>
        private static Client ProfileTypeCheck(Client user, PrimaryPlan primaryPlan)
        {

            if (primaryPlan == null)
                return user;

            // The first two branches require a non-hybrid plan, so any hybrid plan falls through
            // to the third branch whatever its PaymentType, e.g. a hybrid postpaid plan yields
            // PrePaid with Hybrid eligibility.
            if (primaryPlan.PaymentType == PaymentType.PrePaid && !primaryPlan.IsHybrid)
            {
                user.PaymentType = PaymentType.PrePaid;
                user.Eligibility = Eligibility.MultiSim;
            }
            else if (primaryPlan.PaymentType == PaymentType.PostPaid && !primaryPlan.IsHybrid)
            {
                user.PaymentType = PaymentType.PostPaid;
                user.Eligibility = Eligibility.Hybrid;
            }
            else if (primaryPlan.IsHybrid)
            {
                user.PaymentType = PaymentType.PrePaid;
                user.Eligibility = Eligibility.Hybrid;
            }

            return user;
        }

        /// <summary>
        /// Marks every SIM-replacement order of the client that owns this number as Cancelled; an
        /// unknown number throws NoClientFound, and an empty order list does nothing.
        /// </summary>
        public async Task CancelSimReplacementOrder(string msisdn)
        {
            var client = await _clientMsisdnRepository.GetByBrireroNumber(msisdn.RemoveCountryCode());
            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.NoClientFound);

            var orders = await _otoOrderRepository.GetSimReplacementOrders(client.ClientId);

            //Update the Replacement orders for the client to be Cancelled
            foreach (var order in orders)
            {
                order.SimReplacementActivationStatus = SimActivationStatus.Cancelled;
                // Orders are saved one at a time, so an exception part-way through leaves the
                // earlier orders already cancelled.
                await _otoOrderRepository.Update(order);
            }
        }

        /// <summary>
        /// Get :requirement =internal: Main Sim Number then Get the Customer priamry plan if its is Plus or not
        /// to be shown in the Stepper Step 0:
        /// 
        /// Requirement: External: Client Phone Number then get the customer infomration which will get the plan to be shown in the Stepper step 0
        /// </summary>
        /// <param name="guestStatusRequest"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        /// <exception cref="KSAException"></exception>
        public async Task<GuestStatusDTO> GetGuestStatus(GuestStatusRequest guestStatusRequest, ServiceLanguage language, SessionTokenType sessionTokenType)
        {
            // The backup-phone and national-ID check is skipped in preproduction and for sessions
            // using a GuestOTOGeneratedToken.
            if (_config.General.IsPreproduction() == false && sessionTokenType != SessionTokenType.GuestOTOGeneratedToken)
            {
                await _mobileVerificationService.MobileValidity(guestStatusRequest.BackupPhoneNumber, guestStatusRequest.NationalId);
            }
            var brireroNumber = guestStatusRequest.BrireroNumber.RemoveCountryCode();

            // A number with no stored record gets a new client created for it, so the later lookup
            // can use that record's ClientId.
            var existingMsisdn = await _clientMsisdnRepository.GetByBrireroNumber(brireroNumber);
            if (existingMsisdn == null)
            {
                existingMsisdn = await AddNewClient(brireroNumber);
            }

            // The national ID must belong to the same client that owns the number; otherwise
            // NationalIdNotFound is thrown.
            var client = await _clientRepository.GetByNationality(guestStatusRequest.NationalId, existingMsisdn.ClientId);
            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.NationalIdNotFound);

            var purchasedOffering = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(brireroNumber);
            // Stays null when the offering service returns no purchased offering, and the DTO is
            // then returned without a plan.
            PrimaryPlanMobile primaryPlan = null;

            if (purchasedOffering != null)
            {
                var primaryPlans = await GetCachedPrimaryPlans();
                // When no cached plan has a matching OfferingId, FirstOrDefault passes null into
                // the PrimaryPlanMobile constructor.
                primaryPlan = new PrimaryPlanMobile(primaryPlans.Where(p => p.OfferingId == purchasedOffering.OfferingId).FirstOrDefault(), language, true);
            }

            //Should get only the latest active order for SIM-REPLACEMENT
            var otoOrderSimReplacement = await _otoOrderRepository.GetClientLastSimReplacementOrderID(client.Id);


            //Check client Sim Type & save it for the first time
            if (!existingMsisdn.SimType.HasValue)
            {
                //Get FOUC info to assign sim type for the client
                var simInfo = await _simInfoService.GetSimInformation(guestStatusRequest.BrireroNumber);

                // The SIM type is stored only on the first call for a number, because later calls
                // skip this block once SimType has a value; an IsESIM of 1 means eSIM and any
                // other value means physical SIM.
                existingMsisdn.SimType = simInfo.IsESIM == 1 ? SimType.Esim : SimType.Psim;
                existingMsisdn.PaymentType = primaryPlan.PaymentType;
                await _clientMsisdnRepository.Update(existingMsisdn);
            }

            // SimReplacementOrderId and ICCID are null when the client has no replacement order,
            // and Email prefers CommunicationEmail unless it is null or whitespace.
            return new GuestStatusDTO
            {
                IsBrireroNumber = true,
                IsValid = true,
                SimType = existingMsisdn.SimType,
                SimReplacementOrderId = otoOrderSimReplacement?.Id,
                PrimaryPlan = primaryPlan,
                ICCID = otoOrderSimReplacement?.ICCID,
                Email = string.IsNullOrWhiteSpace(client.CommunicationEmail) ? client.Email : client.CommunicationEmail,
            };
        }
        /// <summary>
        /// Returns the extra SIMs of primaryClientId when that is given, otherwise of clientId;
        /// both null throws MissingClientId.
        /// </summary>
        public async Task<List<ExtraSimDto>> GetMyExtraSIMs(int? clientId, int? primaryClientId = null)
        {
            if (clientId == null && primaryClientId == null)
                throw new KSAException(KSAExceptionCode.General.MissingClientId);

            var currentClientId = primaryClientId != null ? primaryClientId.Value : clientId.Value;

            var clientMsisdn = await _clientMsisdnRepository.Get(currentClientId);

            List<ExtraSimDto> extraSIMs = new List<ExtraSimDto>();

            // Any failure while listing is logged and swallowed, so callers receive an empty list
            // instead of an exception.
            try
            {
                var simList = await GetClientPurchasedSimList(currentClientId, true, true);
                // Passing true for both flags restricts the list to paid orders and to extra-SIM
                // entries only.
                extraSIMs = simList?.Select(x => new ExtraSimDto(x?.MSISDN, x.SimType))?.ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError("Exception in GetMyExtraSIMs", ex);
            }

            return extraSIMs;
        }
        /// <summary>
        /// A clientId of 0, the default, is rejected, as is an id with no stored client.
        /// </summary>
        public async Task<BasicProfileData> GetBasicProfileInfo(int clientId = 0)
        {
            if (clientId == 0)
                throw new KSAException(KSAExceptionCode.Client.ClientIdNotFound);

            var client = await _clientRepository.GetClientInfo(clientId) ?? throw new KSAException(KSAExceptionCode.Client.ClientIdNotFound);

            var response = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(client.ActivePhoneNumber.RemoveCountryCode());
            var primaryPlanList = await GetCachedPrimaryPlans();
            // The plan handed to BasicProfileData is null when no offering is returned or none of
            // the cached plans matches it.
            var primaryPlan = primaryPlanList.Where(p => p.OfferingId == response?.OfferingId).FirstOrDefault();

            return new BasicProfileData(client, primaryPlan);
        }

        /// <summary>
        /// Returns the profile category and, as a side effect, rewrites the plan's PaymentType:
        /// hybrid or prepaid plans become PrePaid and all others PostPaid. A null plan gives
        /// MultiSim.
        /// </summary>
        public ProfileType GetProfileType(PrimaryPlan primaryPlan)
        {
            var profileType = ProfileType.MultiSim;

            if (primaryPlan != null)
            {
                // Data and multi-SIM plans are checked first, so a plan flagged both multi-SIM and
                // guest is classed as Data, not Guest.
                profileType = primaryPlan.IsDataPlan || primaryPlan.IsMultiSimPlan ? ProfileType.Data :
                              primaryPlan.IsGuestPlan ? ProfileType.Guest :
                              ProfileType.MultiSim;
                if (primaryPlan.IsHybrid || primaryPlan.PaymentType == PaymentType.PrePaid)
                {
                    primaryPlan.PaymentType = PaymentType.PrePaid;
                }
                else
                {
                    primaryPlan.PaymentType = PaymentType.PostPaid;
                }
            }

            return profileType;
        }

        /// <summary>
        /// get the client phone number and check whether it is known to the customer system
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public async Task<ClientDataDTO> GetDefaultPhoneNumber(int? clientId)
        {
            if (!clientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientIdNotFound);
            }

            var clientPhoneNumber = await GetPhoneNumber(clientId.Value);

            var clientData = new ClientDataDTO() { PhoneNumber = clientPhoneNumber, IsBrireroNumber = true };

            // check if number is brirero (Not exist in the customerInformation) 

            try
            {
                // The query result is discarded; only whether the call succeeds matters, and any
                // exception type counts as not found.
                await _customerHuaweiService.QueryCustomerInformation(clientPhoneNumber.RemoveCountryCode());

            }
            catch
            {
                clientData.IsBrireroNumber = false;
            }


            return clientData;
        }


        /// <summary>
        /// Issues a one-hour reset token only after the emailed OTP code validates, e.g. a code
        /// verified at 10:00 UTC gives a token expiring at 11:00 UTC.
        /// </summary>
        public async Task<PasswordResetToken> VerifyPasswordResetCode(VerifyPasswordResetModel request)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);
            }

            var client = await _clientRepository.GetByEmail(request.Email, true);

            // Check if the client with the given email exists
            if (client == null)
            {
                throw new KSAException(KSAExceptionCode.Client.EmailNotFound);
            }

            //Validate confirmation code
            await _otpCodeService.ValidateConfirmationCode(request.Email, request.Code, OTPType.UpdatePassword);

            // Generate a new token for password reset
            var newToken = Guid.NewGuid().ToString();

            // Update the client's PasswordResetToken
            client.PasswordResetToken = newToken;
            client.PasswordResetTokenExpiration = DateTime.UtcNow.AddHours(1);

            await _clientRepository.Update(client);

            return new PasswordResetToken
            {
                TokenValue = client.PasswordResetToken,
                ExpirationDate = client.PasswordResetTokenExpiration
            };
        }

        /// <summary>
        /// Cancelled extra-SIM orders are dropped first. Each remaining order can add up to two
        /// entries: a primary entry when extraSimOnly is false and BoughtItemName is "SIM", and an
        /// extra entry when ExtraSimId is non-zero. An order named "SIM" with ExtraSimId 5
        /// therefore adds two entries.
        /// </summary>
        public async Task<List<SimDTO>> GetClientPurchasedSimList(int? clientId, bool onlyPaid = false, bool extraSimOnly = false)
        {
            if (!clientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.Client.InvalidRequest);
            }

            var clientSimOrderList = (await _otoOrderRepository.GetClientPurchasedSims(clientId.Value, onlyPaid)).Where(x => x.ExtraSimActivationStatus != SimActivationStatus.Cancelled).ToList();

            var simList = new List<SimDTO>();

            foreach (var order in clientSimOrderList)
            {
                if (!extraSimOnly && order.BoughtItemName == "SIM")
                {
                    // The primary SIM is reported as existing only when the client has a stored
                    // record for that number and the order carries an ICCID.
                    var primarySimExist = (await _clientMsisdnRepository.Get(clientId.Value, order.MSISDN.RemoveCountryCode()) != null) && (order.ICCID != null);
                    simList.Add(new SimDTO(order, isPrimary: true, primarySimExist: primarySimExist));
                }

                if (order.ExtraSimId != 0)
                    simList.Add(new SimDTO(order));
            }

            return simList;
        }

        public async Task UpdateStatus(int clientId, ClientStatus status)
        {
            // Directly call the repository's UpdateStatus method
            await _clientRepository.UpdateStatus(clientId, status);
        }

        /// <summary>
        /// A client in OnSIMReplacement status gets the number from the client's stored number
        /// record instead of the client record; a null or empty result throws PhoneNotFound.
        /// </summary>
        public async Task<string> GetPhoneNumber(int? id)
        {
            if (!id.HasValue)
            {
                throw new KSAException(KSAExceptionCode.Client.InvalidRequest);
            }

            var client = await _clientRepository.Find(id.Value);
            var returnNumber = client.Status != ClientStatus.OnSIMReplacement ? client.PhoneNumber : (await _clientMsisdnRepository.Get(id.Value))?.PhoneNumber;

            if (string.IsNullOrEmpty(returnNumber))
            {
                throw new KSAException(KSAExceptionCode.General.PhoneNotFound);
            }

            return returnNumber;
        }

        /// <summary>
        /// Guards run in order: the extra-SIM feature switch, then the client id, then the number.
        /// The main number's plan must match a cached plan or Plan.NotFound is thrown.
        /// </summary>
        public async Task<MultiSimDTO> GetAllowedExtraSimInfo(int? clientId, string msisdn, ServiceLanguage language)
        {
            if (_config.DisabledServices.IsExtraSimDisabled)
            {
                throw new KSAException(KSAExceptionCode.General.ServiceNotAvailable);
            }

            if (!clientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.Client.InvalidRequest);
            }

            if (string.IsNullOrEmpty(msisdn))
            {
                throw new KSAException(KSAExceptionCode.General.InvalidMsisdnFormat);
            }

            msisdn = msisdn.RemoveCountryCode();

            var purchasedPrimaryOffering = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(msisdn);

            var primaryPlanList = await GetCachedPrimaryPlans();

            var mainSimPrimaryPlan = primaryPlanList.Where(p => p.OfferingId == purchasedPrimaryOffering?.OfferingId).FirstOrDefault();

            if (mainSimPrimaryPlan == null)
            {
                throw new KSAException(KSAExceptionCode.Plan.NotFound);
            }

            // For a non-Blue main plan these stay at zero and null and are passed on unchanged.
            int blueJuniorNumbers = 0;
            PrimaryPlan blueJuniorPrimaryPlan = null;

            if (mainSimPrimaryPlan.IsBlue)
            {
                blueJuniorPrimaryPlan = await _primaryPlanRepository.GetJuniorSimPlan();
                // Counts the junior entries the repository returns for this number with
                // JuniorApprovalStatus; a null list counts as zero.
                var blueJuniorsList = await _juniorBlueLogRepository.GetJuniorListNotStatus(msisdn, BlueFlowStatus.JuniorApprovalStatus);
                blueJuniorNumbers = blueJuniorsList != null ? blueJuniorsList.Count() : 0;
            }

            //Number of extra-sims
            var simsList = await GetActiveExtraSim(clientId, msisdn);
            var extraSimsCount = simsList != null ? simsList.Count() : 0;
            // The free plan is allowed while active extra SIMs are fewer than the plan's
            // FreeSimCount, e.g. FreeSimCount 2 with 1 active gives true, and with 2 active gives
            // false.
            var canUseFreeSimPlan = (extraSimsCount < mainSimPrimaryPlan.FreeSimCount);
            // The multi-SIM plan is chosen by the main plan's payment type together with that
            // free-plan flag.
            var multiSimPrimaryPlan = await _primaryPlanRepository.GetMultiSimPlan(mainSimPrimaryPlan.PaymentType, canUseFreeSimPlan);
            var latestPurchaseExtraSimOrder = await _otoOrderRepository.GetClientsLatestSIMOrder(clientId.Value, msisdn);
            return new MultiSimDTO(msisdn, extraSimsCount, mainSimPrimaryPlan, multiSimPrimaryPlan,
                latestPurchaseExtraSimOrder, blueJuniorNumbers, blueJuniorPrimaryPlan, language);
        }

        /// <summary>
        /// Repeats the extra-SIM guards but loads the junior plan and junior count without checking
        /// whether the main plan is Blue.
        /// </summary>
        public async Task<MultiSimDTO> GetAllowedJoniorSimInfo(int? clientId, string msisdn, ServiceLanguage language)
        {
            if (_config.DisabledServices.IsExtraSimDisabled)
            {
                throw new KSAException(KSAExceptionCode.General.ServiceNotAvailable);
            }

            if (!clientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.Client.InvalidRequest);
            }

            if (string.IsNullOrEmpty(msisdn))
            {
                throw new KSAException(KSAExceptionCode.General.InvalidMsisdnFormat);
            }

            msisdn = msisdn.RemoveCountryCode();

            int blueJuniorNumbers = 0;
            var blueJuniorPrimaryPlan = await _primaryPlanRepository.GetJuniorSimPlan();
            var blueJuniorsList = await _juniorBlueLogRepository.GetJuniorListNotStatus(msisdn, BlueFlowStatus.JuniorApprovalStatus);
            blueJuniorNumbers = blueJuniorsList != null ? blueJuniorsList.Count() : 0;
            return new MultiSimDTO(msisdn, blueJuniorNumbers, blueJuniorPrimaryPlan, language);
        }

        /// <summary>
        /// Collects extra-SIM orders that failed activation within the configured
        /// MultiSIMCheckNumberOfDays window and passes them to ActivateExtraSims.
        /// </summary>
        public async Task RetryExtraSimActivation()
        {
            _logger.LogTrace("Retry Extra-SIM Activation Recurring Job Started..");

            var failedExtraSims = await _extraSimOtoOrder.GetFailedExtraSims(_config.Huawei.MultiSIMCheckNumberOfDays);

            // With a null result the count renders as empty text in the log message.
            _logger.LogTrace($"Found {failedExtraSims?.Count()} Extra-SIM Failed while activation.");

            await ActivateExtraSims(failedExtraSims);
        }
    }
}
