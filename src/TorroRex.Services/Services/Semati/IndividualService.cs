/*
 * Sends individual-number requests to the Semati service: each public operation picks its endpoint
 * path and hands the request, nationality, client and subscription type to Send, which checks
 * them, builds an IndividualServiceRequest with a fresh operator TCN and posts it through the base
 * class's SendAsync. The Validate override logs an unsuccessful code, maps three known codes to
 * specific exceptions and leaves the rest to the base class. GetMsisdnType classifies a number
 * from configured prefixes alone.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.SematiModels.IndividualService;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.Semati.IndividualService;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts.Semati;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Semati
{
    public class IndividualService : BaseSematiService, IIndividualService
    {
        #region Codes
        /// <summary>
        /// Semati response codes that Validate turns into specific exceptions; any other code goes
        /// to the base Validate.
        /// </summary>
        private const int NOT_ELIGIBLE = 605;
        private const int INVALID_NATIONALITY = 718;
        private const int PERSON_NOT_FOUND = 747;
        #endregion

        /// <summary>
        /// Relative paths passed to SendAsync, one per operation.
        /// </summary>
        private const string NEW_NUMBER_URI = "api/individual/new-number";
        private const string TRANSFER_NUMBER_URI = "api/individual/transfer-number";
        private const string NEW_SIM_URI = "api/individual/new-sim";
        private const string SIM_REPLACEMENT_URI = "api/individual/sim-replacement";
        private const string CANCEL_NUMBER_URI = "api/individual/cancel-number";
        private const string TERMINATE_LINE_URI = "api/individual/terminate-line";

        private readonly IClientRepository _clientRepository;
        private readonly ILogger<IndividualService> _logger;

        public IndividualService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _clientRepository = serviceProvider.GetClientRepository();
            _logger = serviceProvider.GetRequiredService<ILogger<IndividualService>>();
        }

        public async Task<IndividualServiceResponse> CheckIfAbleToGetNewNumber(QueryNewMobileNumberModel request, Nationality nationality, Client client, OtoOrder order, ServiceLanguage language)
        {
            // A null response or one without Person throws, using the same error code as
            // CheckIfAbleToTransferNumber.
            var response = await Send(NEW_NUMBER_URI, request, nationality, client, request?.SubscriptionType);
            if (response?.Person == null)
                throw new KSAException(KSAExceptionCode.Semati.Semati_CanTransferNumberModelIsEmpty);

            return response;
        }

        public async Task<IndividualServiceResponse> CheckIfAbleToTransferNumber(QueryNewMobileNumberModel request, Nationality nationality, Client client, OtoOrder order, ServiceLanguage language)
        {
            var response = await Send(TRANSFER_NUMBER_URI, request, nationality, client, request?.SubscriptionType);
            if (response?.Person == null)
                throw new KSAException(KSAExceptionCode.Semati.Semati_CanTransferNumberModelIsEmpty);

            return response;
        }

        public async Task RequestNewSIM(RequestNewSimModel request, Nationality nationality, Client client, OtoOrder order, ServiceLanguage language, IEnumerable<ExtraSimOtoOrder> extraSimOrders = null)
        {
            // The response is not inspected here.
            await Send(NEW_SIM_URI, request, nationality, client, request?.SubscriptionType);
        }

        public async Task SIMReplacement(BaseIndividualServiceRequestModel request, OtoOrder order, int? clientId, ServiceLanguage language)
        {
            // SIM replacement loads the client itself, so the id is mandatory; a client that is
            // not found, or has no nationality, then fails inside Send.
            if (!clientId.HasValue)
                throw new KSAException(KSAExceptionCode.Client.Null);

            var client = await _clientRepository.Find(clientId.Value);
            // Nationality is looked up only when a client exists, through a repository resolved on
            // demand from the service provider.
            var nationality = client == null ? null : await _services.GetNationalityRepository().GetNationality(client.Nationality);
            // No subscription type is passed, so the request goes out as Prepaid.
            await Send(SIM_REPLACEMENT_URI, request, nationality, client, null);
        }

        public async Task CancelMobileNumber(BaseIndividualServiceRequestModel request, Nationality nationality, Client client)
        {
            await Send(CANCEL_NUMBER_URI, request, nationality, client, null);
        }

        public async Task TerminateLine(BaseIndividualServiceRequestModel request, OtoOrder order, Nationality nationality, Client client)
        {
            await Send(TERMINATE_LINE_URI, request, nationality, client, null);
        }

        public IndividualServiceMsisdnType GetMsisdnType(string msisdn)
        {
            // Prefixes are compared with the country code removed, and categories are checked in
            // order, Corporate, then PostpaidData, then Postpaid, so a number matching several
            // gets the first; e.g. with corporate prefixes unset and postpaid data prefixes
            // holding 57, the number 571234567 is PostpaidData. Anything unmatched is Prepaid.
            var number = msisdn.RemoveCountryCode() ?? string.Empty;
            // A null prefix list counts as no match.
            bool In(List<string> prefixes) => prefixes != null && prefixes.Any(p => number.StartsWith(p));

            if (In(_appSettings.Semati.CorporateMsisdnPrefixes))
                return IndividualServiceMsisdnType.Corporate;
            if (In(_appSettings.Semati.PostpaidDataMsisdnPrefixes))
                return IndividualServiceMsisdnType.PostpaidData;
            if (In(_appSettings.Semati.PostpaidMsisdnPrefixes))
                return IndividualServiceMsisdnType.Postpaid;
            return IndividualServiceMsisdnType.Prepaid;
        }

        public override void Validate(int responseCode, string message)
        {
            // Every unsuccessful code is logged before it is mapped, including those passed on to
            // the base.
            _logger.LogError("Unsuccessfull Semati individual service response. Code : {Code} Message: {message}", responseCode, message);

            switch (responseCode)
            {
                case NOT_ELIGIBLE:
                    throw new KSAException(KSAExceptionCode.Semati.NotEligible);
                case PERSON_NOT_FOUND:
                    throw new KSAException(KSAExceptionCode.Semati.SemattiIndividualrNotFoundException);
                case INVALID_NATIONALITY:
                    throw new KSAException(KSAExceptionCode.Semati.Semati_Nationality_Is_Not_Supported);
                default:
                    base.Validate(responseCode, message);
                    break;
            }
        }

        private async Task<IndividualServiceResponse> Send(string uri, BaseIndividualServiceRequestModel request, Nationality nationality, Client client, PaymentType? subscriptionType)
        {
            // Checks run in order, request and number, then client, then nationality, each with
            // its own error code, before any logging or network call.
            if (request == null || string.IsNullOrWhiteSpace(request.MSISDN))
                throw new KSAException(KSAExceptionCode.General.Invalid_Request);
            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.NotFound);
            if (nationality == null)
                throw new KSAException(KSAExceptionCode.Client.NationalityNull);

            _logger.LogInformation("Semati individual {uri} for {msisdn}, order {orderId}, flag {flag}", uri, request.MSISDN, request.OrderId, request.ExceptionFlag);

            var individualRequest = new IndividualServiceRequest
            {
                EmployeeId = _appSettings.Semati.EmployeeId,
                OperatorTCN = await GenerateOperatorTCN(),
                PersonId = client.NationalityId,
                PersonIdType = client.NationalityType ?? 0,
                NationalityCode = nationality.SematiNationalityId,
                IAMToken = request.IAMToken,
                MobileNumber = request.MSISDN.ToSaudiNumber(),
                SubscriptionType = subscriptionType == PaymentType.Postpaid ? SubscriptionType.Postpaid : SubscriptionType.Prepaid,
                Sims = (request.SimList ?? new List<SimInfo>())
                    .Where(x => x != null)
                    .Select(x => new IndividualServiceSim { ServiceNumber = x.ServiceNumber, ICCID = x.ICCID, IsESimProfile = x.IsEsim })
                    .ToList()
            };

            return await SendAsync<IndividualServiceRequest, IndividualServiceResponse>(HttpMethod.Post, uri, individualRequest);
        }
    }
}
