/*
 * Terminates a client's phone line: it validates the request, records a LineTermination row,
 * deactivates the number through the subscriber-services Post call, updates local line and SIM
 * records, runs the SematiCancelation step, sends an SMS and logs the client out. CancelNumber
 * drives the whole flow and shares one LineTermination record with SematiCancelation and
 * UpdateLineTerminationStatusAsync, which move it to Complete or Failed. Consumer numbers also
 * cancel the client's active extra SIMs one by one, while other numbers are treated as a single
 * extra SIM whose ownership is checked first. Primary plans and nationalities come from in-memory
 * cache helpers that reload from their repositories on a miss.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.Prireno;
using TorroRex.Entities.API.Models.EsimInformation;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.LineTermination;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.Huawei;
using TorroRex.Entities.Database.Models.SubscriberServices;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Services.Contracts.Semati;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Builds on BaseHuaweiService, whose Post helper sends the deactivation messages and whose
    /// _memoryCache and _logger are used below.
    /// </summary>
    public class LineTerminationService : BaseHuaweiService, ILineTerminationService
    {
        /// <summary>
        /// Collaborators resolved once in the constructor through service-provider extension
        /// methods and kept for the service's lifetime.
        /// </summary>
        private readonly ILineTerminationRepository _lineterminationRepository;
        private readonly ISecondaryPlanService _secondaryPlanService;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly IClientRepository _clientRepository;
        private readonly ISmsService _smsService;
        private readonly INationalityRepository _nationalityRepository;
        private readonly IIndividualService _individualService;
        private readonly IOfferingHuaweiService _offeringService;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly IExtraSimOtoOrderRepository _extraSimOtoOrderRepository;
        private readonly IOtoOrderRepository _otoOrderRepository;
        private readonly ISessionTokenService _sessionTokenService;
        private readonly IAlhilaService _prirenoervice;
        private readonly IPrirenoCustomerLogRepository _prirenoRepository;
        private readonly IClientService _clientService;
        private readonly IEsimInformationService _simInfoService;
        /// <summary>
        /// Cache keys for the nationality and primary-plan lists, each shared by every call on this
        /// service.
        /// </summary>
        private const string NATIONALITY_KEY = "Nationality:get-all#";
        /// <summary>
        /// A client whose Nationality equals this value is rejected even if the cached list happens
        /// to contain a matching Id.
        /// </summary>
        private const int INVALID_NATIONALITY_CODE = -1;
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";

        public LineTerminationService(IServiceProvider serviceProvider, IMemoryCache memoryCache, IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            _lineterminationRepository = serviceProvider.GetLineTerminationRepository();
            _secondaryPlanService = serviceProvider.GetSecondaryPlanService();
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _clientRepository = serviceProvider.GetClientRepository();
            _smsService = serviceProvider.GetSmsService();
            _nationalityRepository = serviceProvider.GetNationalityRepository();
            _individualService = serviceProvider.GetIndividualSematiService();
            _offeringService = serviceProvider.GetOfferingHuaweiService();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _extraSimOtoOrderRepository = serviceProvider.GetExtraSimOtoOrderRepository();
            _otoOrderRepository = serviceProvider.GetOtoOrderRepository();
            _sessionTokenService = serviceProvider.GetSessionTokenService();
            _prirenoervice = serviceProvider.GetAlhilaferService();
            _prirenoRepository = serviceProvider.GetPrirenoCustomerLogRepository();
            _clientService = serviceProvider.GetClientService();
            _simInfoService = serviceProvider.GetEsimInformationService();
        }

        /// <summary>
        /// Stamps ModifiedDate with UTC now and persists the record; the Status assignment writes
        /// back the value it already holds, so the status stays as it was.
        /// </summary>
        private async Task UpdateLineTermination(LineTermination linetermination)
        {
            linetermination.Status = linetermination.Status;
            linetermination.ModifiedDate = DateTime.UtcNow;
            await _lineterminationRepository.Update(linetermination);
        }

        /// <summary>
        /// Either records a "choose new offer" request or performs the termination, depending on
        /// Request.ChooseOffer. May overwrite Request.LineType and, in the extra-SIM loop,
        /// Request.PhoneNumber.
        /// </summary>
        public async Task CancelNumber(int clientId, LineTerminationRequest Request, ServiceLanguage language)
        {
            try
            {
                // An empty number is rejected before any external query or database write.
                if (string.IsNullOrEmpty(Request.PhoneNumber))
                {
                    throw new KSAException(KSAExceptionCode.LineTermination.CannotCancelPhoneNumber);
                }

                // The plan check runs before the client lookup, so a number on a plan with a
                // non-default PaymentType is refused even for an unknown client.
                var purchasedPrimaryPlan = await _offeringService.QueryPurchasedPrimaryOffering(Request.PhoneNumber);
                // When the purchased-offering query returns null, the filter compares each plan's
                // OfferingId with null.
                var primaryPlan = (await GetCachedPrimaryPlans()).Where(p => p.OfferingId == purchasedPrimaryPlan?.OfferingId).FirstOrDefault();

                // Only plans whose PaymentType is the enum's default value may be terminated here.
                if (primaryPlan != null && primaryPlan.PaymentType != default(PaymentType))
                {
                    throw new KSAException(KSAExceptionCode.LineTermination.CannotCancelLawyePhoneNumber);
                }

                _logger.LogInformation("Try to cancel-sim with request: {request}", JsonSerializer.Serialize(Request));
                var message = "";

                var client = await _clientRepository.Find(clientId);
                if (client == null)
                {
                    throw new KSAException(KSAExceptionCode.Client.ClientNotFound);
                }

                // Resolves the client's nationality from the cached list; SematiCancelation needs
                // it later.
                var nationality = (await GetCachedNationalities()).FirstOrDefault(c => c.Id == client.Nationality);
                if (nationality == null || client.Nationality == INVALID_NATIONALITY_CODE)
                {
                    throw new KSAException(KSAExceptionCode.Client.ClientNationalityNotFound);
                }

                // Line type is taken from the number after RemoveCountryCode: a first digit of 5
                // or a "05" prefix means Consumer, a first digit of 8 means Business, and any
                // other number keeps the LineType sent in the request.
                if (Request.PhoneNumber.RemoveCountryCode().ElementAtOrDefault(0) == '5' || Request.PhoneNumber.RemoveCountryCode().StartsWith("05"))
                {
                    Request.LineType = LineTerminationType.Consumer;
                }

                if (Request.PhoneNumber.RemoveCountryCode().ElementAtOrDefault(0) == '8')
                {
                    Request.LineType = LineTerminationType.Business;
                }

                // ChooseOffer requests are stored as ChooseNewOffer and stop there; all others
                // start as Waiting.
                var lineTermination = new LineTermination()
                {
                    RequestDate = DateTime.UtcNow,
                    clientId = client.Id,
                    PhoneNumber = Request.PhoneNumber,
                    Reason = Request.Reason,
                    Status = Request.ChooseOffer ? LineTerminationStatus.ChooseNewOffer : LineTerminationStatus.Waiting,
                    TerminationType = Request.LineType
                };


                // The row is saved before any network call, so the failure handler below has a
                // stored record to mark Failed.
                lineTermination = await _lineterminationRepository.Add(lineTermination);


                // Null when the number is not one of this client's lines; the consumer path then
                // does nothing, and the other path looks for a parent order instead.
                ClientMsisdn _mainNumber = await _clientMsisdnRepository.Get(clientId, Request.PhoneNumber);
                if (!Request.ChooseOffer)
                {
                    try
                    {
                        _logger.LogInformation("Huawie Canceled-sim with number : {MobileNumber}", JsonSerializer.Serialize(Request.PhoneNumber));

                        // Consumer numbers cancel the main line plus its extra SIMs; every other
                        // line type is handled as a single extra SIM.
                        if (Request.LineType == LineTerminationType.Consumer)
                        {
                            // If the number is not the client's, or Post returns null, the whole
                            // block is skipped with no exception, so the record stays Waiting.
                            if (_mainNumber != null && await Post<DeactivateSub_Rsp, DeactivateSubRspMsg>("apiaccess/SubscriberServices/SubscriberServices", HuaweiMessageBuilder.CancelLine(Request.PhoneNumber, "0"), "2") != null)
                            {
                                // The order is read before the number is marked Canceled and is
                                // passed to SematiCancelation as an OtoOrder.
                                var order = await _otoOrderRepository.GetOrder(clientId, Request.PhoneNumber);
                                message = language == ServiceLanguage.English ? "Your line " + Request.PhoneNumber + " has been successfully terminated." : " تم الغاء  رقم الهاتف " + Request.PhoneNumber + " بنجاح.";

                                // The local line is marked Canceled only after the network
                                // deactivation returned a response.
                                _mainNumber.SubscriberStatus = SubscriberStatus.Canceled;
                                await _clientMsisdnRepository.Update(_mainNumber);

                                // Blue plans also get a deactivation call through _prirenoervice.
                                if (primaryPlan != null && primaryPlan.IsBlue)
                                {
                                    var prirenoRequest = new CreateCustomerRequest()
                                    {
                                        ArabicName = client.FirstNameAR + " " + client.LastNameAR,
                                        Email = client.Email,
                                        Name = client.FirstName + " " + client.LastName,
                                        OfferingName = primaryPlan.IsBlue && primaryPlan.Price == 300 ? "RBM300" : "RBM160",
                                        Phone = _mainNumber.PhoneNumber
                                    };
                                    CreateCustomerResponse res = null;
                                    // A failure here is logged and swallowed so the termination
                                    // still goes on; a log row is written only when a response
                                    // came back.
                                    try
                                    {
                                        res = await _prirenoervice.Deactivate(prirenoRequest);
                                    }
                                    catch (Exception e)
                                    {
                                        _logger.LogError(e, "Prireno deactivation failed for {MobileNumber}", _mainNumber.PhoneNumber);
                                    }
                                    if (res != null)
                                    {
                                        await _prirenoRepository.Add(new PrirenoCustomerLog()
                                        {
                                            ActionType = PrirenoActionType.Deactivate,
                                            AddedDate = DateTime.UtcNow,
                                            ClientId = clientId,
                                            ExternalId = res.CustomerId.GetValueOrDefault(),
                                            IsActive = false,
                                            Msisdn = _mainNumber.PhoneNumber,
                                            NewOfferId = primaryPlan.OfferingId,
                                            OldOfferId = null,
                                            RegisterType = PrirenoRegisterType.ActiveByCustomers
                                        });
                                    }
                                }

                                // IsExtraSim false gives an empty SIM list; on success the
                                // termination record is set to Complete.
                                await SematiCancelation(Request, order, lineTermination, nationality, client, language, false);

                                //cancel esims 
                                var esims = await _clientService.GetActiveExtraSim(clientId, Request.PhoneNumber);
                                // Each active extra SIM on the main number is cancelled in turn;
                                // one SIM's failure does not stop the others.
                                if (esims != null && esims.Any())
                                {
                                    foreach (SimDTO sim in esims)
                                    {
                                        ExtraSimOtoOrder record = await _extraSimOtoOrderRepository.Get(sim.MSISDN);
                                        try
                                        {
                                            // Waits one second before each deactivation call, so
                                            // calls for successive SIMs go out at least a second
                                            // apart.
                                            await Task.Delay(1000);
                                            await Post<DeactivateSub_Rsp, DeactivateSubRspMsg>("apiaccess/SubscriberServices/SubscriberServices", HuaweiMessageBuilder.CancelLine(sim.MSISDN, "0"), "2");
                                            // The extra-SIM order row, when present, is marked
                                            // Deactivated after the network call returns.
                                            if (record != null)
                                            {
                                                record.ActivationStatus = SimActivationStatus.Deactivated;
                                                await _extraSimOtoOrderRepository.Update(record);
                                            }
                                            _logger.LogInformation("Sim Canceled with number : {MobileNumber} in our system", JsonSerializer.Serialize(Request.PhoneNumber));

                                            // The request's number is replaced with the SIM's
                                            // MSISDN so SematiCancelation targets that SIM; the
                                            // SMS text was already built with the main number.
                                            Request.PhoneNumber = sim.MSISDN;
                                            // The SimDTO is passed as the dynamic order, so its
                                            // ICCID and SimType fill the one-entry SIM list, and
                                            // "as OtoOrder" gives null.
                                            await SematiCancelation(Request, sim, lineTermination, nationality, client, language, true);
                                           
                                        }
                                        catch (Exception e)
                                        {
                                            // Any per-SIM error is swallowed, but when the error
                                            // carries the "SIM not found in network" code, the
                                            // local row is still marked Deactivated because the
                                            // network no longer knows the SIM.
                                            if (record != null && e is KSAException && (e as KSAException).Code.Equals(KSAExceptionCode.Huawei.HuaweiSimModelNotFoundInNetwork))
                                            {
                                                record.ActivationStatus = SimActivationStatus.Deactivated;
                                                await _extraSimOtoOrderRepository.Update(record);
                                            }
                                            continue;
                                        }

                                    }
                                }
                                // The SMS goes to the client's own phone number and only when
                                // sending is enabled in settings.
                                if (!string.IsNullOrEmpty(message) && TorroRex.Common.AppSettings.General.SMSSendingEnable)
                                {
                                    await _smsService.Send(client.PhoneNumber, message);
                                }

                                //Logout the client
                                await _sessionTokenService.LogoutClient(clientId);
                            }
                        }
                        else
                        {
                            //esim
                            SimInfoResponse? salesresponse = null;
                            // For non-consumer numbers, the extra-SIM order row is looked up by
                            // the number itself.
                            ExtraSimOtoOrder record = await _extraSimOtoOrderRepository.Get(Request.PhoneNumber);
                            if (record == null)
                            {
                                salesresponse = await _simInfoService.GetSimInformation(Request.PhoneNumber);

                                // IsESIM equal to 1 means ESim; any other value means Physical.
                                if (salesresponse != null)
                                {
                                    //set temp object to update sales status
                                    record = new ExtraSimOtoOrder()
                                    {
                                        ICCID = salesresponse.ICCID,
                                        SimType = salesresponse.IsESIM == 1 ? SimType.ESim : SimType.Physical
                                    };
                                }
                            }

                            // The number counts as the client's when it is in their own lines, or
                            // when its parent order's MSISDN is one of their lines.
                            bool isClientLine = _mainNumber != null;
                            if (!isClientLine && record != null)
                            {
                                var parentOrder = await _otoOrderRepository.Find(record.OtoOrderId);
                                isClientLine = parentOrder != null && await _clientMsisdnRepository.Get(clientId, parentOrder.MSISDN) != null;
                            }

                            if (!isClientLine)
                            {
                                // This throw is caught by the handler below, which marks the
                                // record Failed and rethrows.
                                throw new KSAException(KSAExceptionCode.LineTermination.CannotCancelPhoneNumber);
                            }

                            // Exceptions raised in this block are caught here and not rethrown, so
                            // they never reach the Failed handler.
                            try
                            {
                                await Task.Delay(1000);
                                await Post<DeactivateSub_Rsp, DeactivateSubRspMsg>("apiaccess/SubscriberServices/SubscriberServices", HuaweiMessageBuilder.CancelLine(Request.PhoneNumber, "0"), "2");
                                if (record != null && salesresponse == null)
                                {
                                    record.ActivationStatus = SimActivationStatus.Deactivated;
                                    await _extraSimOtoOrderRepository.Update(record);
                                }
                                _logger.LogInformation("Sim Canceled with number : {MobileNumber} in our system", JsonSerializer.Serialize(Request.PhoneNumber));

                                // With no record, order is null and IsExtraSim is false, so an
                                // empty SIM list is sent.
                                await SematiCancelation(Request, record, lineTermination, nationality, client, language, record != null);

                                message = language == ServiceLanguage.English ? "Your line " + Request.PhoneNumber + " has been successfully terminated." : " تم الغاء  رقم الهاتف " + Request.PhoneNumber + " بنجاح.";
                                // The SMS goes to the parent order's MSISDN, so a number with no
                                // extra-SIM order row gets no message.
                                var order = record == null ? null : await _otoOrderRepository.Find(record.OtoOrderId);
                                if (order != null && !string.IsNullOrEmpty(message) && TorroRex.Common.AppSettings.General.SMSSendingEnable)
                                {
                                    await _smsService.Send(order.MSISDN, message);
                                }

                                //Logout the client
                                await _sessionTokenService.LogoutClient(clientId);

                            }
                            catch (Exception e)
                            {
                            }
                         
                        }

                    }
                    catch (Exception ex)
                    {
                        if(!Request.ChooseOffer)
                            _logger.LogError(ex, "Error occurred on line termination for mobile number : {request} : {message}", Request.PhoneNumber, ex.Message);
                        else
                            _logger.LogError(ex, "Error occurred on choosing offer instead of termination for mobile number : {request} : {message}", Request.PhoneNumber, ex.Message);

                        // The stored record is moved to Failed before the exception goes back to
                        // the caller.
                        await UpdateLineTerminationStatusAsync(lineTermination, LineTerminationStatus.Failed);
                        throw ex;
                    }
                }
                else
                {
                    // The ChooseOffer path makes no network calls; its only effect is the stored
                    // ChooseNewOffer record.
                    _logger.LogInformation(@"Choose Offer instead of terminate the line : {MobileNumber} and Msg has been sent", JsonSerializer.Serialize(Request.PhoneNumber));
                }
            }
            catch (Exception e)
            {
                // Every error, including validation exceptions, goes back to the caller.
                throw e;
            }
        }



        /// <summary>
        /// Loads all nationalities once and serves them from memory; the factory runs only on a
        /// cache miss.
        /// </summary>
        private async Task<IEnumerable<Nationality>> GetCachedNationalities()
        {
            var cacheKey = NATIONALITY_KEY;
            //use this method only for testing 
            if (TorroRex.Common.AppSettings.General.CachingEnableFreeCache)
            {
                // When the free-cache setting is on, the entry is removed first, so every call
                // reloads from the repository.
                _memoryCache.Remove(cacheKey);
            }
            return await _memoryCache.GetOrCreateAsync(
                cacheKey,
                async entry =>
                {
                    // Both expirations apply and the earlier one wins: with 7 absolute days and 1
                    // sliding day, an entry dropped after one idle day, and a daily-used one still
                    // expires after 7 days.
                    entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(TorroRex.Common.AppSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                    entry.SetSlidingExpiration(TimeSpan.FromDays(TorroRex.Common.AppSettings.General.cachingSlidingExpirationDays));

                    return await _nationalityRepository.GetAll();
                });
        }

        /// <summary>
        /// order is dynamic because callers pass an OtoOrder, a SimDTO or an ExtraSimOtoOrder; only
        /// an OtoOrder survives the "as OtoOrder" cast, and all others arrive as null.
        /// </summary>
        private async Task SematiCancelation(LineTerminationRequest Request, dynamic order, LineTermination lineTermination, Nationality nationality, Client client, ServiceLanguage language, bool IsExtraSim)
        {


            try
            {
                List<Entities.API.Models.SematiModels.IndividualService.SimInfo> simList = new List<Entities.API.Models.SematiModels.IndividualService.SimInfo>();

                // For an extra SIM, ICCID and SimType are read from order at runtime, so the
                // object passed must expose both members.
                if (IsExtraSim)
                {
                    var _simInfo = new List<Entities.API.Models.SematiModels.IndividualService.SimInfo>();
                    _simInfo.Add(new Entities.API.Models.SematiModels.IndividualService.SimInfo()
                    {
                        ICCID = order.ICCID,
                        IsEsim = order.SimType == SimType.ESim,
                        ServiceNumber = null
                    });
                    simList = _simInfo;
                }



                // The task is stored here and awaited below; an exception thrown either way lands
                // in the same catch.
                var response = _individualService.TerminateLine(new Entities.API.Models.SematiModels.IndividualService.BaseIndividualServiceRequestModel()
                {
                    MSISDN = Request.PhoneNumber,
                    SimList = simList
                }, order as OtoOrder, nationality, client);


                await response;

                _logger.LogInformation("Semati Canceled-sim with number : {MobileNumber}", JsonSerializer.Serialize(Request.PhoneNumber));
                // The shared termination record becomes Complete after each successful call, so in
                // the extra-SIM loop it is set again for every SIM.
                await UpdateLineTerminationStatusAsync(lineTermination, LineTerminationStatus.Complete);
                _logger.LogInformation("Line Termination Complete successfully for MobileNumber : {MobileNumber} and Msg has been sent", JsonSerializer.Serialize(Request.PhoneNumber));
            }
            catch (Exception ex)
            {
                // An error whose message contains "not found" (case-sensitive) counts as already
                // terminated, so the record is still set Complete and no exception escapes.
                if (ex.Message.ToString().Contains("not found"))
                {
                    _logger.LogInformation("Semati Canceled-sim with number : {MobileNumber}", JsonSerializer.Serialize(Request.PhoneNumber));
                    await UpdateLineTerminationStatusAsync(lineTermination, LineTerminationStatus.Complete);
                    _logger.LogInformation("Line Termination Complete successfully for MobileNumber : {MobileNumber} and Msg has been sent", JsonSerializer.Serialize(Request.PhoneNumber));
                    return;
                }
                // A bare rethrow keeps the original stack trace for CancelNumber's handlers.
                throw;
            }
        }


        /// <summary>
        /// Stamps ModifiedDate with UTC now, sets the new status and persists it; both the success
        /// and failure paths use it.
        /// </summary>
        public async Task UpdateLineTerminationStatusAsync(LineTermination lineTermination, LineTerminationStatus newStatus)
        {
            lineTermination.ModifiedDate = DateTime.UtcNow;
            lineTermination.Status = newStatus;
            await _lineterminationRepository.Update(lineTermination);

        }

        /// <summary>
        /// Same caching pattern as GetCachedNationalities, with its own key; the full plan list is
        /// loaded on a miss and filtered in memory by OfferingId.
        /// </summary>
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            var cacheKey = CLIENT_PRIMARY_PLANS_KEY;
            //use this method only for testing 
            if (TorroRex.Common.AppSettings.General.CachingEnableFreeCache)
            {
                _memoryCache.Remove(cacheKey);
            }
            return await _memoryCache.GetOrCreateAsync(
                cacheKey,
                async entry =>
                {
                    entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(TorroRex.Common.AppSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                    entry.SetSlidingExpiration(TimeSpan.FromDays(TorroRex.Common.AppSettings.General.cachingSlidingExpirationDays));

                    return await _primaryPlanRepository.GetAll();
                });
        }

    }
}
