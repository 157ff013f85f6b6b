/*
 * Runs an Absher biometric verification that leads to SIM activation. InitiateActivationRequest
 * gathers the client, order and nationality, gets a token from GenerateAccessToken and passes the
 * built request to CreateVerficationRequest, which posts it and stores an AbsherTokenProcess row
 * under the returned transaction id. CheckActivationStatus needs that row: it finds it by
 * transaction id, reuses its token to query status through GetVerficationInfo, and on COMPLETED
 * asks the onboarding service to activate the SIM, then marks the row expired. Every remote call
 * goes through the base SendAsync, and each wrapper logs a failure and rethrows it.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using TorroRex.Entities.API.Models.Absher;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using TorroRex.Services.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Entities.Database.Models;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.AbsherSettings;
using TorroRex.Entities.API.Models.OnboardingModels;
using System.Security.Claims;
using Newtonsoft.Json;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Builds on BaseAbsherService, which supplies SendAsync and the _logger used below.
    /// </summary>
    public class AbsherService : BaseAbsherService, IAbsherService
    {
        private readonly IClientRepository _clientRepository;

        private readonly IAbsherTokenProcessRepository _absherTokenProcessRepository;
        
        private readonly IOnboardingService _onboardingService;

        private readonly IOtoOrderRepository otoOrderRepository;
        /// <summary>
        /// Resolved the same way as _clientRepository; InitiateActivationRequest reads clients
        /// through this field and CreateVerficationRequest through the other.
        /// </summary>
        private readonly IClientRepository clientRepository;
        private readonly INationalityRepository nationalityRepository;

        public AbsherService( IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _clientRepository = serviceProvider.GetClientRepository();

            _absherTokenProcessRepository = serviceProvider.GetAbsherTokenProcessRepository();

            otoOrderRepository = serviceProvider.GetOtoOrderRepository();
            clientRepository = serviceProvider.GetClientRepository();
            nationalityRepository = serviceProvider.GetNationalityRepository();

            _onboardingService = serviceProvider.GetOnboardingService();
        }

        public async Task<CreateAbshserInfoResponse> CheckActivationStatus(CreateAbshserInfoRequest request, ServiceLanguage language)
        {
            // The transaction id must match a row saved by CreateVerficationRequest; an unknown id
            // ends the call with INVALID_TRANSACTIONID before any remote call.
            AbsherTokenProcess record = await _absherTokenProcessRepository.GetTokenInfoByTransactionId(request.TransactionId);

            if (record == null)
                throw new KSAException(KSAExceptionCode.Absher.INVALID_TRANSACTIONID);

            // Replaces any caller-supplied token with the one stored when the verification was
            // created, so the status query uses that same token.
            request.AccessToken = record.AbsherToken;

            var response = await GetVerficationInfo(request, record);

            // The stored row must carry an OrderId, because .Value throws when it is null.
            var order = await otoOrderRepository.GetOrder(record.OrderId.Value);

            // Trimmed, case-insensitive match, so " Completed " qualifies; a null or other status
            // skips activation and only returns the remote response.
            if (response.VerificationStatus != null && response.VerificationStatus.Trim().ToLower().Equals(nameof(AbsherVerficationStatus.COMPLETED).Trim().ToLower()))
            {
                // call activation api with related info
                var activationRequest = new SimActivationRequest()
                {
                    IAMToken = record.AbsherToken,
                    AbsherToken = record.AbsherToken,
                    OrderId = record.OrderId,
                    ICCID = new List<string> { record.ICCID }
                };

                // ClientId on the row must be set for the same reason as OrderId; activation is
                // requested as an individual activation order.
                var activationResponse = await _onboardingService.ActivateSim(activationRequest, record.ClientId.Value, IndividualServiceExceptionFlag.Individual, OrderType.Activation, language);

                // A null response or a false flag leaves the stored row unchanged; only a
                // successful activation records completion.
                if (activationResponse?.ActivationSuccessfull == true)
                {
                    record.RequestStatus = nameof(AbsherVerficationStatus.COMPLETED);
                    record.VerificatoinStatus = nameof(AbsherRequestStatus.MATCHED);
                    record.CheckStatusDate = DateTime.UtcNow;
                    // Flags this transaction as consumed once the SIM is active.
                    record.isExpired = true;
                    record.ModifiedDate = DateTime.UtcNow;

                    await _absherTokenProcessRepository.Update(record);
                }

            }

            // The Absher status response is returned whatever the activation outcome, so it does
            // not show whether activation ran or succeeded.
            return response;
        }

        public async Task<CreateAbsherVerificationResponse> InitiateActivationRequest(InitiateAbsherVerificationRequest request, int clientId)
        {
            var client = await clientRepository.Get(clientId);

            if (client == null)
                throw new KSAException(KSAExceptionCode.General.CLIENT_INFO_DOESNOT_EXIST);

            var order = await otoOrderRepository.GetOrder(request.OrderId);

            if (order == null)
                throw new KSAException(KSAExceptionCode.Order.INVALID_ORDER_ID);


            // The nationality's SematiNationalityId becomes the NationalityCode sent to Absher
            // below.
            var nationality = await nationalityRepository.GetNationality(client.Nationality);

            CreateAbsherTokenRequest absherTokenRequest = new CreateAbsherTokenRequest();
            // A new token is requested on every initiation, from a CreateAbsherTokenRequest left
            // with its default values.
            var absherTokenResult = await GenerateAccessToken(absherTokenRequest);

            // PersonIdType is the numeric value of the client's NationalityType; the service name
            // is fixed for new individual mobile issuance.
            var absherRequest = new CreateAbsherVerificationRequest
            {
                MSISDN = order.MSISDN,
                ICCID = order.ICCID,
                PersonIdType = (int)client.NationalityType.Value,
                PersonId = client.NationalityId,
                AccessToken = absherTokenResult.access_token,
                OrderId = request.OrderId,
                ServiceName = "IssueNewMobileIndividual",
                NationalityCode = nationality.SematiNationalityId.ToString()

            };

            // The client is loaded again inside this call, through the other repository field.
            var result = await CreateVerficationRequest(absherRequest,clientId);
            return result;
        }
        



        public async Task<CreateAbsherVerificationResponse> CreateVerficationRequest(CreateAbsherVerificationRequest request, int clientId)
        {
            var record = await _clientRepository.Get(clientId);
            if (record == null)
            {
                throw new KSAException(KSAExceptionCode.General.CLIENT_INFO_DOESNOT_EXIST);
            }

            try
            {
                // The token from the request is passed separately from the serialized body, which
                // also contains it.
                var absherResponse = await SendAsync<CreateAbsherVerificationRequest, CreateAbsherVerificationResponse>(
                    HttpMethod.Post, $"/digital-card/v1/biometric-verification", body: JsonConvert.SerializeObject(request), accessToken: request.AccessToken);

                // The row is written only after the POST returns; if SendAsync throws, nothing is
                // stored and the transaction cannot be looked up later. Person id and type come
                // from the client record rather than the request, and the verification starts as
                // PENDING.
                await _absherTokenProcessRepository.Add(new AbsherTokenProcess
                {
                    ClientId = record.Id,
                    MSISDN = request.MSISDN,
                    ICCID = request.ICCID,
                    ActionType = ActivationActionType.New,
                    isExpired = false,
                    PersonId = record.NationalityId,
                    PersonType = (AbsherPersonType)((int)record.NationalityType.Value),
                    ServiceName = absherResponse.ServiceName,
                    OrderId = request.OrderId,
                    AbsherToken = request.AccessToken,
                    TransactionId = absherResponse.TransactionId,
                    BorderId = absherResponse.BoarderId,
                    AbsherDeepLink = absherResponse.AbsherIndividualAppDeepLink,
                    AbsherVerficationStatus = AbsherVerficationStatus.PENDING,
                    VerificatoinStatus = AbsherVerficationStatus.PENDING.ToString(),
                    RequestStatus = absherResponse.RequestStatus ?? string.Empty,
                    AddedDate = DateTime.UtcNow
                });

                return absherResponse;
            }
            catch (Exception ex)
            {
                // Logs only MSISDN, ICCID, OrderId and ServiceName, so the access token and person
                // id stay out of the log entry.
                _logger.LogError(ex, "Error on create Absher CreateVerficationRequest with request: {request}", JsonConvert.SerializeObject(new { request.MSISDN, request.ICCID, request.OrderId, request.ServiceName }));
                throw;
            }
        }

        public async Task<CreateAbsherTokenResponse> GenerateAccessToken(CreateAbsherTokenRequest request)
        {
          

            try
            {
                // No access token is passed here, unlike the verification calls.
                var absherResponse = await SendAsync<CreateAbsherTokenRequest, CreateAbsherTokenResponse>(
                    HttpMethod.Post, $"/authorization/oauth2/token", body: JsonConvert.SerializeObject(request));

                return absherResponse;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error on create Absher CreateAbsherTokenRequest with request: {request}", JsonConvert.SerializeObject(request));
                throw;
            }
        }

        public async Task<CreateAbshserInfoResponse> GetVerficationInfo(CreateAbshserInfoRequest request, AbsherTokenProcess absherTokenProcess)
        {
            try
            {
                // A GET that sends the transaction id as a query parameter and also passes it,
                // with the stored row, to SendAsync.
                return await SendAsync<CreateAbshserInfoRequest, CreateAbshserInfoResponse>(
                    HttpMethod.Get, $"/digital-card/v1/biometric-verification", body: JsonConvert.SerializeObject(request), accessToken: request.AccessToken, 
                    queryParams: new Dictionary<string, string> { { "transactionId", request.TransactionId } },
                    transactionId: request.TransactionId, absherTokenProcess
                    );
            }
            catch (Exception ex)
            {
                // Only the transaction id is logged.
                _logger.LogError(ex, "Error on create Absher CreateAbshserInfoRequest with request: {request}", JsonConvert.SerializeObject(new { request.TransactionId }));
                throw;
            }
        }

        /// <summary>
        /// Explicit interface implementation: it can be called only through an IAbsherService
        /// reference, and it posts to a path separate from the digital-card endpoints.
        /// </summary>
        async Task<CreateUpdateMobileResponse> IAbsherService.UpdateMobileNumber(CreateUpdateMobileRequest request)
        {
            try
            {
                return await SendAsync<CreateUpdateMobileRequest, CreateUpdateMobileResponse>(
                    HttpMethod.Post, $"/Biometric_Verification/v1/update", body: JsonConvert.SerializeObject(request));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error on create Absher CreateUpdateMobileRequest with request: {request}", JsonConvert.SerializeObject(request));
                throw;
            }
        }


    }
}
