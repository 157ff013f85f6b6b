/*
 * Drives the activation handshake with the Semati API for SIM activation, SIM swap or replacement,
 * extra lines and port-in. InitiateActivationProcess sends the authorize request, stores a pending
 * ActivationTokenProcess row and starts a background poll of the check-status endpoint.
 * validateCheckStatus reschedules itself every ten seconds until the transaction completes, fails
 * or the poll budget runs out. On completion it stores the token and passes it to HandleIamToken,
 * which decodes it, runs the activation matching the stored action type and records the outcome.
 * CheckActivationStatus reads that row for an order and either reports it, raises its error or
 * starts a new activation once it has expired.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.OnboardingModels;
using TorroRex.Entities.API.Models.Portability;
using TorroRex.Entities.API.Models.SematiModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Extensions.Semati;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Services.Contracts.Semati;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Semati
{
    /// <summary>
    /// Each background step builds a new instance from a fresh scope, so polling state moves
    /// between calls only through the CountNumber and CallValidateCheckStatus values copied into
    /// that new instance.
    /// </summary>
    public class ClientActivationService : BaseSematiService , IClientActivationService
    {


        private readonly IClientService _clientService;
        private readonly IActivationTokenProcessRepository _activationTokenProcessRepository;
        private readonly IOnboardingService _onboardingService;
        private readonly ILogger<ClientActivationService> _logger;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly ConfigurationSettings _config;
        /// <summary>
        /// Seconds to wait between two check-status polls; it is also the divisor that turns the
        /// configured callback period into a poll count.
        /// </summary>
        private static readonly int IntervalInSeconds = 10;
        private readonly INumberPortabilityService _portabilityService;
        private readonly IAdjustService _adjustService;
        private readonly IOtoOrderRepository _orderRepository;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly ISematiTokenRepository _sematiTokenRepository;
        private readonly INationalityRepository _nationalityRepository;
        /// <summary>
        /// Polls still allowed for the current transaction. Zero means it has not been worked out
        /// yet, so validateCheckStatus fills it lazily on the first not-completed answer.
        /// </summary>
        private int CountNumber;
        /// <summary>
        /// Used to build the scopes that background work and validateCheckStatus resolve their
        /// dependencies from, so they do not depend on the request scope that created this
        /// instance.
        /// </summary>
        private readonly IServiceScopeFactory _scopeFactory;
        /// <summary>
        /// Cleared once polling must stop, whether the transaction completed, failed or used up its
        /// poll count; while it is set, a not-completed answer schedules another poll.
        /// </summary>
        private bool CallValidateCheckStatus = true;
        /// <summary>
        /// Every dependency comes from the given provider, so an instance built inside a background
        /// scope uses that scope's repositories and services.
        /// </summary>
        public ClientActivationService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _scopeFactory = serviceProvider.GetRequiredService<IServiceScopeFactory>();
            _clientService = serviceProvider.GetClientService();
            _activationTokenProcessRepository = serviceProvider.GetActivationTokenProcessRepository();
            _onboardingService = serviceProvider.GetOnboardingService();
            _logger = serviceProvider.GetRequiredService<ILogger<ClientActivationService>>();
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _config = serviceProvider.GetConfigurationSettings().Value;
            _portabilityService = serviceProvider.GetNumberPortabilityService();
            _adjustService = serviceProvider.GetAdjustService();
            _orderRepository = serviceProvider.GetOtoOrderRepository();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _sematiTokenRepository = serviceProvider.GetSematiTokenRepository();
            _nationalityRepository = serviceProvider.GetNationalityRepository();
        }

        /// <summary>
        /// Returns the authorize response straight away; the polling it starts runs on in the
        /// background after this method returns.
        /// </summary>
        public async Task<InitiateActivationResponse> InitiateActivationProcess(InitiateActivationRequestModel request, int? clientId, string clientIPAddress)
        {
            // With no client id, the client is looked up by the request MSISDN with its country
            // code removed; that lookup may find nothing, leaving client null.
            Client client = null;
            if (clientId != null)
                client = await _clientService.Get(clientId.Value);
            else
                client = await _clientMsisdnRepository.GetClientByPhoneNumber(request.MSISDN.RemoveCountryCode());

            // The nationality record is loaded only for clients whose NationalityType is
            // CitizenClientPortal; for all others a null schema goes into the request mapping.
            Nationality nafathSchema = null;
            if (client?.NationalityType != null && client.NationalityType == (byte)NationalityType.CitizenClientPortal)
                nafathSchema = await _nationalityRepository.Find(client.Nationality);
            // The mapped request feeds both the authorize call and the stored row, whose
            // ServiceName comes from billingRequest.Service.
            var billingRequest = request.MapInitiateActivation(_config.Semati, client, nafathSchema);
            _logger.LogInformation("InitiateActivationRequest: {InitiateActivationRequest}",JsonSerializer.Serialize(billingRequest));
            var result = await SendActivationAsync<InitiateActivationRequest, InitiateActivationResponse>(HttpMethod.Post, $"api/v2/client/authorize/", billingRequest, clientIPAddress);
            _logger.LogInformation("semati initiate activation Api: {result}", JsonSerializer.Serialize(result));

            // The row records the Semati transaction id and Random against the order with pending
            // status and Initiated activation status. HandleIamToken later finds it by personal id
            // and transaction id, and CheckActivationStatus finds it by order id. ICCIDs are kept
            // as a JSON string and read back with Deserialize.
            var insertedToken = await _activationTokenProcessRepository.Add(new ActivationTokenProcess()
            {
                PersonalId = client?.NationalityId,
                TransactionId = result.TransId,
                ClientId = client?.Id,
                Random = result.Random,
                OrderId = request.OrderId,
                ServiceName = billingRequest.Service,
                IsExpired = false,
                MSISDN = request.MSISDN,
                ActionType = request.ActionType,
                AddedDate = DateTime.UtcNow,
                SematiStatus = SematiTokenStatus.pending.GetDescription(),
                SematiStatusCode = SematiTokenStatus.pending,
                ActivationStatus = ActivateClientStatus.Initiated,
                ICCIDS = request.ICCID != null ? JsonSerializer.Serialize(request.ICCID) : null
            });
            _logger.LogInformation("Inserted Activation Token: {activationToken}", JsonSerializer.Serialize(insertedToken));

            try
            {
                // Any failure in this block, such as a missing order or plan, is logged and
                // swallowed, so the tracking event never blocks the activation.
                var order = await _orderRepository.FindByIdOrGetLatestOrder(request.OrderId, client.Id, OrderType.Activation);
                var plan = await _primaryPlanRepository.Find(order.SelectedPlanId.Value);
                // Only SIM swap and portability create a pending SimReplacement event, tagged with
                // the plan's payment type, whether it is hybrid and whether the order uses a Blue
                // SIM.
                if (request.ActionType == ActivationActionType.SimSwap || request.ActionType == ActivationActionType.Portability)
                {
                    await _adjustService.CreatePendingEvent(new AdjustEventParameters(AdjustEvent.SimReplacement, plan.PaymentType, plan.IsHybrid, client.Id, request.OrderId, order.SimType == SimType.Blue, order.MSISDN));
                }
            }
            catch(Exception ex)
            {
                _logger.LogError("Adjust error logs while create pending event : {error}", ex);
            }
            _logger.LogInformation("InitiateActivationRequest: {InitiateActivationRequest}", JsonSerializer.Serialize(billingRequest));
            // The poll runs on a new instance built from a background scope, so it starts with
            // CountNumber at zero and CallValidateCheckStatus set, and it does not touch this
            // request's dependencies.
            ExecuteBackgroundOperation(async (IServiceProvider sp) =>
            {
                var service = new ClientActivationService(sp);
             
                await service.validateCheckStatus(result.TransId, clientIPAddress);
            });

            return result;
        }
        /// <summary>
        /// Fire-and-forget: the task is not awaited, so callers cannot see whether it finished.
        /// Exceptions are caught and logged through the background scope's logger instead of being
        /// lost in the unobserved task.
        /// </summary>
        private void ExecuteBackgroundOperation(Func<IServiceProvider, Task> operation)
        {
            Task.Run(async () =>
            {
                // The scope is declared inside the async lambda, so it lives until the awaited
                // operation completes and is disposed afterwards.
                using var scope = _scopeFactory.CreateScope();
                try
                {
                    await operation(scope.ServiceProvider);
                }
                catch (Exception ex)
                {
                    scope.ServiceProvider.GetRequiredService<ILogger<ClientActivationService>>().LogError(ex, "Background operation failed");
                }
            });
        }
        /// <summary>
        /// Handles one check-status answer. Code 0 means completed, -2 means still pending and any
        /// other code means failed. A pending answer waits ten seconds in this call and then
        /// schedules the next poll in its own background scope, so each poll runs in a separate
        /// scope.
        /// </summary>
        public async Task validateCheckStatus(string transactionId, string clientIPAddress)
        {
            using var scope = _scopeFactory.CreateScope();
            {
                var sp = scope.ServiceProvider;
                var activationTokenProcessRepo = sp.GetRequiredService<IActivationTokenProcessRepository>();
                var logger = sp.GetRequiredService<ILogger<ClientActivationService>>();
                var sematiTokenRepo = sp.GetRequiredService<ISematiTokenRepository>();
                var config = sp.GetRequiredService<IOptions<ConfigurationSettings>>().Value;

                _logger.LogInformation("validateCheckStatus: {transactionId}", transactionId);
                var request = new CheckStatusRequest();
                request.TransactionId = transactionId;

                 // The endpoint and response shape come from the base service; the payload's token
                 // and transId are read only when code is 0.
                 var resultCallback = await SendCheckStatusAsync<CheckStatusRequest, CheckStatusResponse>(HttpMethod.Post, $"api/Semati/checkStatus", request, clientIPAddress);
                _logger.LogInformation("semati check status Api code: {resultCode}", resultCallback?.code);
                switch (resultCallback.code)
                {
                    // On success polling stops and the token is saved before the callback
                    // processing is queued.
                    case 0:
                        CallValidateCheckStatus = false;
                        _logger.LogInformation("validateCheckStatus: {transactionId} is Completed", transactionId);

                        try
                        {
                            // Saves the token with its transaction id. If the save fails, the
                            // exception is logged and rethrown, so HandleIamToken is never
                            // scheduled; when this runs through ExecuteBackgroundOperation, the
                            // rethrown exception is logged there again.
                            await sematiTokenRepo.Add(new SematiToken
                            {
                                Token = resultCallback.payload.token,
                                TransactionId = resultCallback.payload.transId,
                            });
                        }
                        catch (Exception e)
                        {

                            _logger.LogInformation(e, "validateCheckStatus: {TransactionId} and Token were NOT saved in SematiToken table. Exception was thrown: {ExceptionMessage}", transactionId, e.Message);
                            throw e;
                        }

                        _logger.LogInformation("validateCheckStatus: {transactionId} and Token saved in SematiToken table and proceed to callback", transactionId);
                        _logger.LogInformation("validateCheckStatus: {transactionId} : invoke callback endpoint", transactionId);
                        var callbackRespose = new CallbackRespose();
                        callbackRespose.Response = resultCallback.payload.token;

                        // Token handling runs in its own scope and instance, separate from this
                        // poll.
                        ExecuteBackgroundOperation(async (IServiceProvider innerSp) =>
                        {
                           var service = new ClientActivationService(innerSp);
                            await service.HandleIamToken(callbackRespose);
                        });
                        break;
                    // Still pending. For example, with CallBackExpirationPeriodInSeconds at 60 the
                    // count starts at 6. The polls that see 6, 5, 4, 3 and 2 each wait and
                    // reschedule. The poll that sees 1 clears the flag, drops the count to 0 and
                    // schedules one last poll. That last poll finds the flag cleared and stops,
                    // giving seven check-status requests in about sixty seconds.
                    case -2:
                        _logger.LogInformation("validateCheckStatus: {transactionId} is Not Completed", transactionId);
                        // A copied count of zero is worked out again here, but a poll that also
                        // got a cleared flag ends without rescheduling, so this does not start a
                        // new round.
                        if(CountNumber == 0)
                        {
                            CountNumber = getValidateCheckStatusCount();
                        }
                        if (CallValidateCheckStatus)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(IntervalInSeconds));
                            _logger.LogInformation("validateCheckStatus: {transactionId} invoked again {CountNumber}", transactionId, CountNumber);
                            // A count of 0 or 1 means this is the last delay. The flag is cleared,
                            // and the poll scheduled below sends one more request but will not
                            // schedule another.
                            if (CountNumber == 0 || CountNumber == 1)
                            {
                                
                                CallValidateCheckStatus = false;
                                _logger.LogInformation("validateCheckStatus: {transactionId} invoked is finished {CountNumber} and the status is Not Completed", transactionId, CountNumber);
                            }
                            // A count that was already zero stays at zero, since it is never
                            // decremented below it.
                            if (CountNumber != 0)
                            {
                                CountNumber--;
                            }                         

                            // The remaining count and the flag are copied onto the new instance
                            // because each instance keeps its own values.
                            ExecuteBackgroundOperation(async (IServiceProvider innerSp) =>
                            {
                                var service = new ClientActivationService(innerSp)
                                {
                                    CountNumber = CountNumber,
                                    CallValidateCheckStatus = CallValidateCheckStatus
                                };
                                await service.validateCheckStatus(transactionId, clientIPAddress );
                            });
                        }
                        break;
                    // Any other code ends polling without saving anything; only the log records
                    // the failure.
                    default:
                        CallValidateCheckStatus = false;
                        _logger.LogInformation("validateCheckStatus: transactionId {transactionId} is Failed, and code = {callbackCode}", transactionId, resultCallback.code);
                        break;
                }
            }

        }
        /// <summary>
        /// Integer division, so the remainder is dropped: a period of 65 seconds gives 6 polls, and
        /// any period under 10 seconds gives 0.
        /// </summary>
        public int getValidateCheckStatusCount()
        {
            return _config.Semati.CallBackExpirationPeriodInSeconds / IntervalInSeconds;
        }
        /// <summary>
        /// Records the token's result in ActivationTokenProcess and, when the token says completed,
        /// runs the activation that matches the stored action type.
        /// </summary>
        public async Task HandleIamToken(CallbackRespose callbackRespose)
        {
            _logger.LogInformation("Nafath v2.0 Callback is triggered");
            _logger.LogInformation("Nafath v2.0 response recieved");

            var response = string.Empty;
            TokenData tokenData = null;
            var sematiTokenStatus = default(SematiTokenStatus);
            // A failure in decoding, deserializing or parsing is only logged. If the failure comes
            // after deserialization, tokenData stays set while sematiTokenStatus keeps the enum
            // default.
            try
            {
                response = EncryptionHelper.DecodeActivationToken(callbackRespose.Response);
                tokenData = JsonSerializer.Deserialize<TokenData>(response);
                // Enum.Parse matches the token's status text against the SematiTokenStatus member
                // names.
                sematiTokenStatus = (SematiTokenStatus)Enum.Parse(typeof(SematiTokenStatus), tokenData.status);
            }
            catch (Exception ex2)
            {
                _logger.LogError(ex2, "Faild to Deserialize Activation Token in Call Back: {activationToken}",tokenData);
            }


            _logger.LogInformation("Get Inserted Activation Token in Call Back: {activationToken}", JsonSerializer.Serialize(tokenData));

            // An unreadable token gives a standalone failed row with UnexpectedError and no
            // transaction, client or order data, so no existing row is updated.
            if (tokenData == null)
            {
                await _activationTokenProcessRepository.Add(new ActivationTokenProcess()
                {
                    IsExpired = true,
                    AddedDate = DateTime.UtcNow,
                    SematiStatus = SematiTokenStatus.pending.GetDescription(),
                    SematiStatusCode = SematiTokenStatus.pending,
                    ActivationStatus = ActivateClientStatus.Failed,
                    ActivationErrorCode = KSAExceptionCode.GetKSAEnumIdentifier(KSAExceptionCode.General.UnexpectedError),
                    SematiToken = null
                });
                return;
            }

            // Matches the row stored by InitiateActivationProcess on the token's person id, as a
            // string, and its transaction id.
            var existedActivationInfo = await _activationTokenProcessRepository.GetActivationTokenInfo(tokenData.PersonId.ToString(), tokenData.transId);
            if (existedActivationInfo != null)
            {
                existedActivationInfo.SematiStatus = tokenData.status;
                existedActivationInfo.SematiStatusCode = sematiTokenStatus;
                existedActivationInfo.SematiToken = callbackRespose.Response;
                existedActivationInfo.ServiceName = tokenData.ServiceName;
                existedActivationInfo.CallBackDate = DateTime.UtcNow;
                try
                {
                    // The status is compared with the enum descriptions. Completed triggers the
                    // activation and denied marks the row Denied; any other status leaves
                    // ActivationStatus as it was and only the Semati fields and dates are updated.
                    if (tokenData.status == SematiTokenStatus.completed.GetDescription())
                    {
                        var iccids = ((string)existedActivationInfo.ICCIDS).Deserialize();
                        _logger.LogInformation("Activation Info ICCIDS: {Iccids}", JsonSerializer.Serialize(iccids));
                        // Each action type sends the decoded ICCIDs, the order id and the IAM
                        // token to its own service. ActivateFor18plusNec uses ActivateSim with
                        // OrderType.Upgrade, and SimReplacement also passes the IAM token as the
                        // session token type. Any other action type yields null.
                        BaseActivationResponseDTO actionResult = existedActivationInfo.ActionType switch
                        {
                            ActivationActionType.SimReplacement => await _onboardingService.ActivateSimReplacement(new SimReplacementActivationRequest
                            {
                                IAMToken = callbackRespose.Response,
                                ICCID = iccids,
                                OrderId = existedActivationInfo.OrderId,
                                MSISDN = existedActivationInfo.MSISDN
                            }, existedActivationInfo.ClientId.Value, sessionToken: SessionTokenType.IAMToken, exceptionFlag: IndividualServiceExceptionFlag.ActivateClient),
                            ActivationActionType.SimSwap => await _onboardingService.ActivateSim(new SimActivationRequest
                            {
                                IAMToken = callbackRespose.Response,
                                ICCID = iccids,
                                OrderId = existedActivationInfo.OrderId
                            }, existedActivationInfo.ClientId.Value, exceptionFlag: IndividualServiceExceptionFlag.ActivateClient),
                            ActivationActionType.ActivateFor18plusNec => await _onboardingService.ActivateSim(new SimActivationRequest
                            {
                                IAMToken = callbackRespose.Response,
                                ICCID = iccids,
                                OrderId = existedActivationInfo.OrderId
                            }, existedActivationInfo.ClientId.Value, exceptionFlag: IndividualServiceExceptionFlag.ActivateClient, orderType: OrderType.Upgrade),
                            ActivationActionType.AddLines => await _onboardingService.ActivateExtraSim(new SimActivationRequest
                            {
                                IAMToken = callbackRespose.Response,
                                ICCID = iccids,
                                OrderId = existedActivationInfo.OrderId
                            }, existedActivationInfo.ClientId.Value, exceptionFlag: IndividualServiceExceptionFlag.ActivateClient),
                            ActivationActionType.Portability => await _portabilityService.RequestPortIn(new RequestPortInRequest
                            {
                                IAMToken = callbackRespose.Response,
                                ICCID = iccids,
                                OrderId = existedActivationInfo.OrderId
                            }, existedActivationInfo.ClientId.Value, exceptionFlag: IndividualServiceExceptionFlag.ActivateClient),
                            _ => null
                        };

                        // Completed only when the called service reports ActivationSuccessfull; a
                        // null result from an unmatched action type counts as Failed.
                        if (actionResult != null && actionResult.ActivationSuccessfull == true)
                            existedActivationInfo.ActivationStatus = ActivateClientStatus.Completed;
                        else
                            existedActivationInfo.ActivationStatus = ActivateClientStatus.Failed;

                        _logger.LogInformation("Activation Activation Status: {status}", existedActivationInfo.ActivationStatus);
                    }
                    else if (tokenData.status == SematiTokenStatus.denied.GetDescription())
                    {
                        existedActivationInfo.ActivationStatus = ActivateClientStatus.Denied;
                    }

                    // The update also saves the Semati status, token, service name and callback
                    // date set above, on every path through this try block.
                    existedActivationInfo.ModifiedDate = DateTime.UtcNow;                 
                    await _activationTokenProcessRepository.Update(existedActivationInfo);
                }
                catch (KSAException ex)
                {
                    // A KSAException keeps its own code on the row, so CheckActivationStatus can
                    // later rethrow it or treat it as retryable.
                    _logger.LogError(ex, "semati call back activation error: {ex} for orderId {OrderId}  , {stacktrace}", ex.Message,existedActivationInfo.OrderId, ex.StackTrace);
                    existedActivationInfo.ActivationStatus = ActivateClientStatus.Failed;
                    existedActivationInfo.ActivationErrorCode = KSAExceptionCode.GetKSAEnumIdentifier(ex.Code);
                    existedActivationInfo.ModifiedDate = DateTime.UtcNow;
                    await _activationTokenProcessRepository.Update(existedActivationInfo);
                }
                catch (Exception ex)
                {
                    // Any other exception is stored as UnexpectedError, which is not in the
                    // retryable list of validateNewStatus.
                    _logger.LogError(ex, "semati call back activation error: {ex} for orderId {OrderId} , {stacktrace}", ex.Message, existedActivationInfo.OrderId, ex.StackTrace);
                    existedActivationInfo.ActivationStatus = ActivateClientStatus.Failed;
                    existedActivationInfo.ActivationErrorCode = KSAExceptionCode.GetKSAEnumIdentifier(KSAExceptionCode.General.UnexpectedError);
                    existedActivationInfo.ModifiedDate = DateTime.UtcNow;
                    await _activationTokenProcessRepository.Update(existedActivationInfo);
                }
            }
            else
            {
                // A callback for a transaction with no matching row is stored on its own as
                // Initiated, with no client, order, MSISDN or action type attached.
                await _activationTokenProcessRepository.Add(new ActivationTokenProcess()
                {
                    PersonalId = tokenData.PersonId.ToString(),
                    TransactionId = tokenData.transId,
                    ServiceName = tokenData.ServiceName,
                    IsExpired = false,
                    AddedDate = DateTime.UtcNow,
                    SematiStatus = tokenData.status,
                    SematiStatusCode = sematiTokenStatus,
                    ActivationStatus = ActivateClientStatus.Initiated,
                    SematiToken = callbackRespose.Response,
                    CallBackDate = DateTime.UtcNow,
                });
            }
        }

        /// <summary>
        /// Reports the activation state of an order to its client. An expired attempt triggers a
        /// new authorize request, except when it failed with a retryable code.
        /// </summary>
        public async Task<ActivationStatusResponse> CheckActivationStatus(ActivationStatusRequest statusRequest , string clientIPAddress)
        {
            _logger.LogInformation("strat in CheckActivationStatus Request: {statusRequest}", JsonSerializer.Serialize(statusRequest));
            // With no row for the order the response is NotStarted with an empty Random.
            var tokenInfo = await _activationTokenProcessRepository.GetActivationInfoByOrderId(statusRequest.OrderId);
            _logger.LogInformation("CheckActivationStatus get existed token Info: {tokenInfo}", JsonSerializer.Serialize(tokenInfo));

            if (tokenInfo == null)
            {
                tokenInfo = new ActivationTokenProcess();
                tokenInfo.ActivationStatus = ActivateClientStatus.NotStarted;
                tokenInfo.Random = string.Empty;
            }
            else
            {
                // A completed activation is returned as it is, without any expiry check.
                if (tokenInfo.ActivationStatus == ActivateClientStatus.Completed)
                    return new ActivationStatusResponse(tokenInfo.Random, tokenInfo.ActivationStatus);

                // Expiry uses two windows. Without a callback the attempt expires
                // CallBackExpirationMaxPeriodInSeconds after AddedDate, so with 300 configured, a
                // row added 320 seconds ago has expired. After a callback it expires
                // CallBackExpirationPeriodInSeconds after CallBackDate.
                if ((tokenInfo.ActivationStatus != ActivateClientStatus.Completed && tokenInfo.CallBackDate == null && (DateTime.UtcNow - tokenInfo.AddedDate.Value).TotalSeconds >= _config.Semati.CallBackExpirationMaxPeriodInSeconds) ||
                    (tokenInfo.CallBackDate != null && (DateTime.UtcNow - tokenInfo.CallBackDate.Value).TotalSeconds >= _config.Semati.CallBackExpirationPeriodInSeconds))
                {
                    // The old row is marked expired before anything else happens, so it is never
                    // reused.
                    tokenInfo.IsExpired = true;

                    await _activationTokenProcessRepository.Update(tokenInfo);

                    // A failure whose code is in the retryable list is reported as NotStarted, so
                    // the client can start again. Other failures, denials and pending attempts are
                    // started again right here.
                    if (tokenInfo.ActivationStatus == ActivateClientStatus.Failed && !string.IsNullOrEmpty(tokenInfo.ActivationErrorCode) &&
                        validateNewStatus(KSAExceptionCode.GetKSAEnumValue(tokenInfo.ActivationErrorCode)))
                    {
                        tokenInfo = new ActivationTokenProcess();
                        tokenInfo.ActivationStatus = ActivateClientStatus.NotStarted;
                        tokenInfo.Random = string.Empty;
                    }
                    else
                    {
                        // The new request is rebuilt from the stored row: action type, ICCIDs
                        // deserialized from JSON, MSISDN and order id.
                        var sematiRequest = new InitiateActivationRequestModel()
                        {
                            ActionType = tokenInfo.ActionType,
                            ICCID = ((string)tokenInfo.ICCIDS).Deserialize(),
                            MSISDN = tokenInfo.MSISDN,
                            OrderId = tokenInfo.OrderId.Value
                        };
                        // Re-entering InitiateActivationProcess inserts a new row and starts a new
                        // background poll. The response carries the new Random and Initiated.
                        var response = await InitiateActivationProcess(sematiRequest, tokenInfo.ClientId, clientIPAddress);
                        tokenInfo.ActivationStatus = ActivateClientStatus.Initiated;
                        tokenInfo.Random = response.Random;
                    }
                }
                else
                {
                    // Within the window a failure is raised with its stored error code; a denial
                    // is raised as RequestRejected.
                    if (tokenInfo.ActivationStatus == ActivateClientStatus.Failed)
                    {
                        throw new KSAException(KSAExceptionCode.GetKSAEnumValue(tokenInfo.ActivationErrorCode));
                    }

                    if (tokenInfo.ActivationStatus == ActivateClientStatus.Denied)
                    {
                        throw new KSAException(KSAExceptionCode.ActivationProcess.RequestRejected);
                    }
                }
            }

            // Reached for NotStarted, for a restarted activation, or for an attempt still inside
            // its window that has not failed or been denied.
            return new ActivationStatusResponse(tokenInfo.Random, tokenInfo.ActivationStatus);
        }
 
        /// <summary>
        /// Reports whether an error code is one of the listed Huawei or activation failures that
        /// CheckActivationStatus treats as retryable after expiry.
        /// </summary>
        private bool validateNewStatus(Enum code)
        {
            List<Enum> newStatus = new List<Enum>
            {
                KSAExceptionCode.Huawei.ActivationProcessFailed,
                KSAExceptionCode.Huawei.SimActivationFailed,
                (KSAExceptionCode.Activation.SimNumberAssignedErrorCode),
                (KSAExceptionCode.Activation.AssignNumberErrorCode),
                (KSAExceptionCode.Activation.ServiceFeesDeductionErrorCode),
                (KSAExceptionCode.Activation.OrderStatusUpdateErrorCode),
            };

            // Contains uses the boxed enums' Equals, so a code matches only when both its enum
            // type and its value are the same.
            return newStatus.Contains(code);
        }
    }
}
