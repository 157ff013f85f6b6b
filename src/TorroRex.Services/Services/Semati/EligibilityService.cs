/*
 * Checks whether a client may activate a line as prepaid or postpaid by posting to the Semati
 * eligibility endpoint, and records the result on the client's Eligibility field. CheckEligibility
 * first handles several cases without a remote call: maintenance mode, gifts, changes for known
 * Absher person types and a preproduction bypass. It then loads the client, resolves the client's
 * nationality, maps the request and posts it. Validate turns unsuccessful response codes into
 * KSAException codes. The catch block in CheckEligibility reacts to the NotEligible code, either
 * by retrying a postpaid check as prepaid or by marking the client None.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.SematiModels.CheckEligibilityService;
using TorroRex.Entities.Database.Models.Semati.CheckEligibilityService;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.AbsherSettings;
using TorroRex.Entities.Extensions.Semati;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Services.Contracts.Semati;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Semati
{
    public class EligibilityService : BaseSematiService, IEligibilityService
    {
        #region Codes
        /// <summary>
        /// Semati response codes that Validate maps to specific errors; INVALID_NATIONALITY_CODE is
        /// instead compared against the client's stored nationality.
        /// </summary>
        private const int NOT_ELIGIBLE = 605;
        private const int INVALID_ID = 702;
        private const int INVALID_NATIONALITY = 718;
        private const int INVALID_NATIONALITY_CODE = -1;
        #endregion

        #region Injections
        private readonly IClientRepository _clientRepository;
        private readonly INationalityRepository _nationalityRepository;
        private readonly ILogger<EligibilityService> _logger;
        private readonly INationalityService _nationalityService;
        private readonly IITGService _iTGService;

        /// <summary>
        /// Dependencies are resolved from the service provider, and the base class receives the
        /// provider and the memory cache.
        /// </summary>
        public EligibilityService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _clientRepository = serviceProvider.GetClientRepository();
            _nationalityRepository = serviceProvider.GetNationalityRepository();
            _logger = serviceProvider.GetRequiredService<ILogger<EligibilityService>>();
            _nationalityService = serviceProvider.GetNationalityService();
            _iTGService = serviceProvider.GetITGService();
        }
        #endregion

        #region Functions
        /// <summary>
        /// Returns the subscription type that was actually granted, so a postpaid request may come
        /// back as Prepaid. clientId can be omitted only on the early gift and change returns; past
        /// them, a missing id throws Client.Null.
        /// </summary>
        public async Task<PersonEligibilityResponseDTO> CheckEligibility(CheckEligibilityServiceRequestModel request, int? clientId = null)
        {
            if (_appSettings.General.EnableMaintenaceModeForActivation) throw new KSAException(KSAExceptionCode.Semati.MaintenanceMode);

            if (request == null)
                throw new KSAException(KSAExceptionCode.General.EligibilityNull);

            // Gifts and changes whose PersonTypeId is a defined AbsherPersonType value are
            // accepted as prepaid without contacting Semati or touching the client.
            if ((request.ActionType == ActionType.Gift || request.ActionType == ActionType.Change) && request.PersonTypeId != null && Enum.IsDefined(typeof(AbsherPersonType), request.PersonTypeId.Value))
                return new PersonEligibilityResponseDTO { IsEligible = true, SubscriptionType = PaymentType.Prepaid };

            // Any other gift is accepted with no subscription type set.
            if (request.ActionType == ActionType.Gift)
                return new PersonEligibilityResponseDTO() { IsEligible = true };

            #region Mini
            if (!clientId.HasValue) throw new KSAException(KSAExceptionCode.Client.Null);
            var client = await _clientRepository.Find(clientId.Value);

            // The stored client data overrides whatever nationality and person id the caller sent,
            // so later checks use the client record.
            request.Nationality = client.Nationality;
            request.PersonId = client.NationalityId;

            // With the preproduction bypass on, no remote call is made. The configured hybrid
            // national id is marked Both; any other client gets Semati for a Prepaid request and
            // Both otherwise, so a Postpaid request yields Both.
            if (_appSettings.General.IsPreproduction() && _appSettings.DisabledServices.BypassSematiEligibilityCheck)
            {
                if (request.PersonId.Equals(_appSettings.General.HybridNationalId))
                {
                    client.Eligibility = Eligibility.Both;

                    await _clientRepository.Update(client);

                    return new PersonEligibilityResponseDTO { IsEligible = true, SubscriptionType = request.SubscriptionType };
                }

                client.Eligibility = request.SubscriptionType == PaymentType.Prepaid ? Eligibility.Semati : Eligibility.Both;
                await _clientRepository.Update(client);

                return new PersonEligibilityResponseDTO { IsEligible = true, SubscriptionType = request.SubscriptionType };
            }
            #endregion

            if (request.SubscriptionType == PaymentType.Postpaid)
            {
                var defaultNationality = await _nationalityService.GetDefaultNationality();

                var arabCode = defaultNationality.SematiNationalityId;
            }

            var nationality = await _nationalityService.Get(request.Nationality.Value);

            // A stored nationality of -1 is rejected even if the lookup returned a nationality for
            // it.
            if (nationality == null || client.Nationality == INVALID_NATIONALITY_CODE)
                throw new KSAException(KSAExceptionCode.Client.NationalityNull);

            // The request sent to Semati carries the Semati nationality id rather than the local
            // one, plus a newly generated operator TCN.
            var eligibilityRequest = request.Map(_appSettings.Semati.EmployeeId, await GenerateOperatorTCN(), nationality.SematiNationalityId, client.NationalityType, request.ActionType, request.LineType);

            try
            {
                await SendAsync<CheckEligibilityServiceRequest, CheckEligibilityServiceResponse>(HttpMethod.Post, "api/eligibility", eligibilityRequest);
            }
            catch (KSAException e)
            {
                // A postpaid rejection is retried once with the same request object switched to
                // Prepaid. If the retry throws, that exception leaves the method without updating
                // the client; if it succeeds, the client is set to Both and Prepaid is returned.
                if ((KSAExceptionCode.Semati)e.Code == KSAExceptionCode.Semati.NotEligible && eligibilityRequest.Mobile.SubscriptionType == SubscriptionType.Postpaid)
                {
                    eligibilityRequest.Mobile.SubscriptionType = SubscriptionType.Prepaid;

                    await SendAsync<CheckEligibilityServiceRequest, CheckEligibilityServiceResponse>(HttpMethod.Post, "api/eligibility", eligibilityRequest);

                    client.Eligibility = Eligibility.Both;
                    await _clientRepository.Update(client);

                    return new PersonEligibilityResponseDTO { IsEligible = true, SubscriptionType = (PaymentType)eligibilityRequest.Mobile.SubscriptionType };
                }

                // Plain ineligibility is rethrown at Information level and any other failure at
                // Error level; both paths first set the client to None.
                if ((KSAExceptionCode.Semati)e.Code == KSAExceptionCode.Semati.NotEligible)
                {
                    client.Eligibility = Eligibility.None;

                    await _clientRepository.Update(client);

                    throw new KSAException(e.Code, LogLevel.Information);
                }


                client.Eligibility = Eligibility.None;

                await _clientRepository.Update(client);

                throw new KSAException(e.Code, LogLevel.Error);
            }

            // Subscription types other than Prepaid and Postpaid leave client.Eligibility
            // unchanged here.
            if (request.SubscriptionType == PaymentType.Prepaid)
            {
                client.Eligibility = Eligibility.Semati;
                await _clientRepository.Update(client);
            }

            if (request.SubscriptionType == PaymentType.Postpaid)
            {
                client.Eligibility = Eligibility.Both;
                await _clientRepository.Update(client);
            }

            // The enum cast converts by underlying numeric value, so the SubscriptionType and
            // PaymentType members must share values.
            return new PersonEligibilityResponseDTO { IsEligible = true, SubscriptionType = (PaymentType)eligibilityRequest.Mobile.SubscriptionType };
        }

        /// <summary>
        /// Logs the code and message, then always throws; codes that are not listed fall to the
        /// default branch.
        /// </summary>
        public override void Validate(int responseCode, string message)
        {
            _logger.LogError("Unsuccessfull Eligibility service response. Code : {Code} Message: {message}", responseCode, message);

            switch (responseCode)
            {
                case NOT_ELIGIBLE:
                    throw new KSAException(KSAExceptionCode.Semati.NotEligible);
                case INVALID_ID:
                    // Whether an invalid id is reported as NationalityDisabled or as a general
                    // internal error depends on the IsCorrectNationalityDisabled setting.
                    throw _appSettings.DisabledServices.IsCorrectNationalityDisabled ?
                        new KSAException(KSAExceptionCode.Semati.NationalityDisabled) :
                        new KSAException(KSAExceptionCode.General.InternalException);
                case INVALID_NATIONALITY:
                    throw new KSAException(KSAExceptionCode.Semati.InvalidNationality);
                default:
                    // An unknown code is reported as maintenance mode while that setting is on,
                    // and otherwise as EligibilityFailed.
                    throw _appSettings.General.EnableMaintenaceModeForActivation ?
                        new KSAException(KSAExceptionCode.Semati.MaintenanceMode) :
                        new KSAException(KSAExceptionCode.Semati.EligibilityFailed);
            }
        }
        #endregion
    }
}
