/*
 * Wraps an external customer API with create, activate, deactivate, update and check calls. Each
 * call goes through the base class's SendAsync or GetAsync with a JSON body, and failures are
 * logged and rethrown. CreateBlueCustomer registers a customer after a sale order and records the
 * outcome as a PrirenoCustomerLog row, marked inactive if the call failed. ChangeBlueCustomer
 * handles manual add, change and remove. Add creates the customer directly, while change and
 * remove first check the customer's status and act only on active customers, logging a row for
 * each call that returns a response.
 */
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Prireno;
using TorroRex.Entities.API.Models.ClientModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class PrirenoService : BasePrirenoService, IAlhilaService
    {
        private readonly IPrirenoCustomerLogRepository _prirenoRepository;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly IClientRepository _clientRepository;

        public PrirenoService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _prirenoRepository = serviceProvider.GetPrirenoCustomerLogRepository();
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _clientRepository = serviceProvider.GetClientRepository();
        }

        /// <summary>
        /// The four request methods differ only in HTTP verb and path: POST for create, and PUT for
        /// activate, deactivate and update.
        /// </summary>
        public async Task<CreateCustomerResponse> Create(CreateCustomerRequest request)
        {
            try
            {
                return await SendAsync<CreateCustomerRequest>(HttpMethod.Post, "/create_customer", JsonSerializer.Serialize(request));
            }
            catch (Exception ex)
            {
                _logger.LogError("Error on create Prireno customer with request: {request}", JsonSerializer.Serialize(request), ex.Message);
                // A bare throw rethrows the same exception with its stack trace, so callers still
                // see the original failure.
                throw;
            }
        }

        public async Task<CreateCustomerResponse> Activate(CreateCustomerRequest request)
        {
            try
            {
                return await SendAsync<CreateCustomerRequest>(HttpMethod.Put, "/activate_customer", JsonSerializer.Serialize(request));
            }
            catch (Exception ex)
            {
                _logger.LogError("Error on activate Prireno customer with request: {request}", JsonSerializer.Serialize(request), ex.Message);
                throw;
            }
        }

        public async Task<CreateCustomerResponse> Deactivate(CreateCustomerRequest request)
        {
            try
            {
                return await SendAsync<CreateCustomerRequest>(HttpMethod.Put, "/deactivate_customer", JsonSerializer.Serialize(request));
            }
            catch (Exception ex)
            {
                _logger.LogError("Error on deactivate Prireno customer with request: {request}", JsonSerializer.Serialize(request), ex.Message);
                throw;
            }
        }

        public async Task<CreateCustomerResponse> Update(CreateCustomerRequest request)
        {
            try
            {
                return await SendAsync<CreateCustomerRequest>(HttpMethod.Put, "/update_customer", JsonSerializer.Serialize(request));
            }
            catch (Exception ex)
            {
                _logger.LogError("Error on update Prireno customer with request: {request}", JsonSerializer.Serialize(request), ex.Message);
                throw;
            }
        }

        public async Task<CheckCustomerResponse> Check(string phoneNumber)
        {
            try
            {
                // The number is normalised to the 966 prefix. "966501234567", "+966501234567" and
                // "501234567" all become "966501234567". A null or empty value is passed on
                // unchanged.
                if (!string.IsNullOrEmpty(phoneNumber))
                {
                    phoneNumber = phoneNumber.Trim();
                    if (phoneNumber.StartsWith("966"))
                    {
                        phoneNumber = phoneNumber.Substring(3);
                    }
                    else if (phoneNumber.StartsWith("+966"))
                    {
                        phoneNumber = phoneNumber.Substring(4);
                    }
                    // append msisdn format
                    phoneNumber = "966" + phoneNumber;
                }
                return await GetAsync(HttpMethod.Get, "/check_customer", phoneNumber);
            }
            catch (Exception ex)
            {
                _logger.LogError("Error on update Prireno customer with phoneNumber: {phoneNumber}", phoneNumber, ex.Message);
                throw;
            }
        }
        public async Task CreateBlueCustomer(CreateSaleOrderRequest orderReq, PrimaryPlan primaryPlan, int clientId)
        {
            PrirenoCustomerLog? record = null;
            try
            {
                // "RBM300" is chosen only when the plan is blue and priced exactly 300. Any other
                // plan, including non-blue ones, maps to "RBM160".
                var prirenoReq = new CreateCustomerRequest
                {
                    ArabicName = orderReq.Customer.Name.FirstName + " " + orderReq.Customer.Name.LastName,
                    Email = orderReq.Customer.Contact.Email,
                    Name = orderReq.Customer.Name.FirstName + " " + orderReq.Customer.Name.LastName,
                    OfferingName = (primaryPlan.IsBlue && primaryPlan.Price == 300 ? "RBM300" : "RBM160"),
                    Phone = orderReq.OrderItem.Subscriber.Information.ServiceNum
                };

                // The log row is built before the API call, so a failed call still produces a row,
                // marked inactive by the catch with ExternalId left at 0.
                record = new PrirenoCustomerLog();
                record.ActionType = PrirenoActionType.Add;
                record.AddedDate = DateTime.UtcNow;
                record.ClientId = clientId;
                record.ExternalId = 0;
                record.IsActive = true;
                record.Msisdn = orderReq.OrderItem.Subscriber.Information.ServiceNum;
                record.NewOfferId = primaryPlan.OfferingId;
                record.RegisterType = PrirenoRegisterType.Automatic;

                var alRes = await Create(prirenoReq);
                // A null response or a missing CustomerId stores 0.
                record.ExternalId = alRes?.CustomerId ?? 0;
            }
            catch (Exception ex)
            {
                _logger.LogError("****Faild To Create User on PrireNo System****");
                _logger.LogError($"{ex.Message ?? ""}");
                // record is still null only if the failure happened while the request was being
                // built, before the row was created.
                if (record != null)
                    record.IsActive = false;
            }

            // This is outside the try, so a repository failure reaches the caller, unlike an API
            // failure, which is only logged.
            await _prirenoRepository.Add(record);
        }
        public async Task ChangeBlueCustomer(string msisdn, string newOfferingId, string? oldOfferingId, int clientId, PrirenoActionType actionType)
        {
            try
            {

                CreateCustomerResponse? prirenoResponse = null;
                // The result of this call is not used, and any exception it throws ends the
                // method.
                await _offeringHuaweiService.QueryPurchasedPrimaryOffering(msisdn);

                // The plan for the new offering supplies both the offering name and NewOfferId.
                var primaryPlan = await _primaryPlanRepository.Get(newOfferingId);

                var clientlogs = await _clientRepository.GetClientProfileInfo(clientId);
                // A missing client profile stops the method before any external call is made.
                if (clientlogs == null)
                    throw new KSAException(KSAExceptionCode.Client.ClientNotFound);

                var prirenoReq = new CreateCustomerRequest
                {
                    ArabicName = clientlogs.FirstNameAR + " " + clientlogs.LastNameAR,
                    Email = clientlogs.Email,
                    Name = clientlogs.FirstName + "   " + clientlogs.LastName,
                    OfferingName = (primaryPlan.IsBlue && primaryPlan.Price == 300 ? "RBM300" : "RBM160"),
                    Phone = msisdn
                };

                // Add skips the status check and always calls create. A row is written only when a
                // response comes back, and the method returns here.
                if (actionType == PrirenoActionType.Add)
                {
                    prirenoResponse = await Create(prirenoReq);
                    if (prirenoResponse != null)
                        await _prirenoRepository.Add(new PrirenoCustomerLog()
                        {
                            ActionType = actionType,
                            AddedDate = DateTime.UtcNow,
                            ClientId = clientId,
                            ExternalId = prirenoResponse.CustomerId ?? 0,
                            IsActive = true,
                            Msisdn = msisdn,
                            NewOfferId = primaryPlan.OfferingId,
                            OldOfferId = null,
                            RegisterType = PrirenoRegisterType.Manual
                        });

                    return;
                }

                // check if Customer Exist
                var check = await Check(msisdn);
                // Remove and Change act only when the status is exactly "active". For example,
                // Change on an "inactive" customer makes no call and writes no row, and any other
                // action type also leaves prirenoResponse null.
                if (check != null)
                {
                    if (actionType == PrirenoActionType.Remove && check.Status == "active")
                    {
                        prirenoResponse = await Deactivate(prirenoReq);
                    }
                    if (actionType == PrirenoActionType.Change && check.Status == "active")
                    {
                        prirenoResponse = await Update(prirenoReq);
                    }
                    // Remove rows are stored inactive and Change rows active, and both carry the
                    // old offering id passed in.
                    if (prirenoResponse != null)
                        await _prirenoRepository.Add(new PrirenoCustomerLog()
                        {
                            ActionType = actionType,
                            AddedDate = DateTime.UtcNow,
                            ClientId = clientId,
                            ExternalId = prirenoResponse.CustomerId ?? 0,
                            IsActive = actionType == PrirenoActionType.Remove ? false : true,
                            Msisdn = msisdn,
                            NewOfferId = primaryPlan.OfferingId,
                            OldOfferId = oldOfferingId ?? null,
                            RegisterType = PrirenoRegisterType.Manual
                        });
                }
            }
            catch (Exception)
            {
                // Exceptions propagate unchanged, and nothing here rolls back rows already
                // written.
                throw;
            }
        }
    }
}
