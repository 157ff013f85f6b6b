/*
 * Client line operations on the partial ClientService. They activate a client's extra SIMs through
 * Huawei sale orders, resolve a client from an MSISDN, and update contact data while pushing the
 * email to the Huawei customer profile. They also back-fill missing national ids in a background
 * job, check pool and MSISDN ownership, list cancel reasons and cache the secondary plans. All
 * methods share the class's injected repositories, Huawei-facing services, logger, memory cache
 * and _appSettings. Numbers passed to lookups and Huawei queries have the country code removed
 * first. ActivateExtraSims and HandleClientWithoutNID log and record per-item failures and keep
 * going, while the other methods raise KSAException codes.
 */
using Hangfire;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TorroRex.Common.Enums;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.API.Models.ClientModels;
using TorroRex.Entities.API.Models.ClientModels.Mobile;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.ReferralCode.ResponseModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.InventoryServices;
using TorroRex.Entities.Database.Models.OrderServices;
using TorroRex.Entities.Database.Models.XMLResponses.Common;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public partial class ClientService : BaseService, IClientService
    {
        /// <summary>
        /// Activates all the client extra sims
        /// </summary>
        /// <param name="extraSimsOrder">extra sim order (CI copy number)</param>
        /// <param name="mainOrder">client main order</param>
        /// <param name="client">client</param>
        /// <param name="nationality">client nationality</param>
        /// <param name="primaryPlan">client primary plan</param>
        /// <returns></returns>
        public async Task ActivateExtraSims(IEnumerable<ExtraSimOtoOrder> extraSimsOrder, OtoOrder mainOrder = null, Client client = null, Nationality nationality = null, PrimaryPlan primaryPlan = null)
        {
            // Each extra SIM order is handled on its own: a failure is caught, recorded as Failed
            // and the loop moves on. The optional parameters are overwritten from the repositories
            // on every pass, so each order uses its own main order, client, nationality and plan.
            foreach (var extraSim in extraSimsOrder)
            {
                _logger.LogTrace($"activating extra SIM order with ID: {extraSim.Id} ..");
                mainOrder = await _otoOrderRepository.Find(extraSim.OtoOrderId);
                // A main order that is not found gives ClientId 0. A client that is not found
                // makes the next check throw, which lands in the general catch and marks the order
                // Failed.
                client = await _clientRepository.Find(mainOrder?.ClientId ?? 0);
                // For eSIMs these return codes trigger one retry with a freshly picked profile;
                // afterwards they map to specific KSAException codes.
                var errorsHandled = new List<string>() { RESOURCE_SOLD, STATUS_IN_CORRECT };
                try
                {
                    #region HuaweiValidation
                    // Missing Huawei customer and account ids are fetched by the main order's
                    // MSISDN and saved at once. The sale order calls below pass
                    // client.HuaweiAccountId, and the client is reloaded from the repository on
                    // the next pass.
                    if(string.IsNullOrWhiteSpace(client.HuaweiCustomerId)) 
                    {
                        CustomerInformationDTO customerInformationProperties = await _customerHuaweiService.QueryCustomerInformation(mainOrder.MSISDN.RemoveCountryCode());
                        client.HuaweiCustomerId = customerInformationProperties.CustId.ToString();
                        await _clientRepository.Update(client);
                    }
                    #endregion
                    #region AccountHuaweiValidation
                    if(string.IsNullOrWhiteSpace(client.HuaweiAccountId)) 
                    {
                        AccountInformationDTO accountDetails = await _accountHuaweiService.QueryAccountInformation(mainOrder.MSISDN.RemoveCountryCode());
                        client.HuaweiAccountId = accountDetails.AccountKey;
                        await _clientRepository.Update(client);
                    }
                    #endregion
                    nationality = await _nationalityRepository.Find(client?.Nationality ?? 0);
                    primaryPlan = await _primaryPlanRepository.Find((int)mainOrder.SelectedPlanId);
                    // Because && binds before ||, this detects a mismatch between SIM type and
                    // plan: a PSIM order on an eSIM plan, or an ESIM order on a plan without eSIM.
                    // Only a new-user plan that is not a zero package is skipped, and its status
                    // is left as it was. For example, PSIM with HasESim true, IsNewUserPlan true
                    // and IsZeroPackage false is skipped.
                    if (mainOrder.SimType == SimType.PSIM && primaryPlan.HasESim || mainOrder.SimType == SimType.ESIM && !primaryPlan.HasESim)
                    {
                        if (primaryPlan.IsNewUserPlan && !primaryPlan.IsZeroPackage)
                            continue;
                    }
                    // An existing external id is kept. A new random one is set only in memory and
                    // reaches the database through a later Update on this order.
                    extraSim.ExternalOrderId = string.IsNullOrEmpty(extraSim.ExternalOrderId) ? await _rng.RandomId() : extraSim.ExternalOrderId;

                    // Orders whose client has no nationality record or has Nationality -1 are
                    // skipped and keep their current status.
                    if (nationality == null || client.Nationality == -1) continue;
                    #region new code ( clean code )
                    // The multi-SIM plan is chosen by the primary plan's payment type. When none
                    // exists, the error is only logged and null goes into the request.
                    PrimaryPlan multiSimPrimaryPlan = await _primaryPlanRepository.GetMultiSimPlan(primaryPlan.PaymentType);
                    _logger.LogTrace($"Multi-Sim primary plan type : {multiSimPrimaryPlan?.PaymentType} , plan id : {multiSimPrimaryPlan?.OfferingId} ..");
                    if (multiSimPrimaryPlan == null)
                        _logger.LogError($"Multi-Sim primary plan is missing from config");
                    CreateSaleOrderRspMsg saleOrderRspMsg = null;
                    // Replacement and SIM-only orders use the ICCID-first request overload;
                    // portability uses the overload that takes the operator from the port request.
                    if (mainOrder.Type == OrderType.SimReplacement || mainOrder.Type == OrderType.SimOnly)
                    {
                        var activateExtraSimsOrder = new CreateSaleOrderRequest(client, nationality, extraSim.ICCID, extraSim, mainOrder, multiSimPrimaryPlan, _appSettings, null);
                        // IsNewPool is nullable, and .Value on null throws
                        // InvalidOperationException, which the general catch records as Failed.
                        if (extraSim.SimType == SimType.PSIM)
                            saleOrderRspMsg = await _orderService.CreateMultiSimSalesOrder(activateExtraSimsOrder, client.HuaweiAccountId, client.IsNewPool.Value);
                        else if (extraSim.SimType == SimType.ESIM)
                        {
                            saleOrderRspMsg = await _pickEsimService.CreateMultiSimSalesOrder(activateExtraSimsOrder, client.HuaweiAccountId);
                            // On a handled return code, one new eSIM profile is picked, and its
                            // ICCID is saved on the order and copied into the request. The sale
                            // order is then sent once more, and a second handled code falls
                            // through to the mapping below.
                            if (errorsHandled.Contains(saleOrderRspMsg.RspHeader.ReturnCode))
                            {
                                PickESimResponse eSimsResponse = await _pickEsimService.PickEsim(new PickESIMBody { ProfileType = 1 }, true);
                                extraSim.ICCID = eSimsResponse.PickESimResponseBody.ICCID;
                                _logger.LogTrace("set new iccid for extra sim : {iccid}", eSimsResponse.PickESimResponseBody.ICCID);
                                await _extraSimOtoOrder.Update(extraSim);

                                activateExtraSimsOrder.OrderItem.Subscriber.Information.ICCID = extraSim.ICCID;
                                saleOrderRspMsg = await _pickEsimService.CreateMultiSimSalesOrder(activateExtraSimsOrder, client.HuaweiAccountId);
                            }
                        }
                        // Reached when the SIM type matched neither branch or a call returned
                        // null; the throw marks the order Failed in the catch.
                        if (saleOrderRspMsg == null)
                            throw new KSAException(KSAExceptionCode.Huawei.Huawei_230002);
                    }
                    else if (mainOrder.Type == OrderType.Portability)
                    {
                        // The operator comes from the client's latest portability request. Unlike
                        // the branch above, a null response here raises nothing, and the order is
                        // left unchanged.
                        var portRequest = await _portabilityRepository.GetLatestOrder(client.Id);
                        var client_operator = await _operatorRepository.Find(portRequest.CurrentOperatorId);
                        var portInActivateExtraSimsOrder = new CreateSaleOrderRequest(client, nationality, extraSim, extraSim.ICCID, client_operator, mainOrder, multiSimPrimaryPlan, _appSettings);
                        if (extraSim.SimType == SimType.PSIM)
                            saleOrderRspMsg = await _orderService.CreateMultiSimSalesOrder(portInActivateExtraSimsOrder, client.HuaweiAccountId, client.IsNewPool.Value);
                        else if (extraSim.SimType == SimType.ESIM)
                            saleOrderRspMsg = await _pickEsimService.CreateMultiSimSalesOrder(portInActivateExtraSimsOrder, client.HuaweiAccountId);
                    }
                    else
                    {
                        // Other order types are marked Failed directly; saleOrderRspMsg stays
                        // null, so the checks below do nothing.
                        _logger.LogTrace($"Failed to activate extra SIM order with ID: {extraSim.Id} -order type is not matched.");
                        extraSim.ActivationStatus = SimActivationStatus.Failed;
                        extraSim.ModifiedDate = DateTime.UtcNow;
                        await _extraSimOtoOrder.Update(extraSim);
                    }
                    // RESOURCE_SOLD maps to Huawei_820178 and STATUS_IN_CORRECT to Huawei_230149.
                    // Both are caught by the KSAException handler in this same pass.
                    if (saleOrderRspMsg != null && errorsHandled.Contains(saleOrderRspMsg.RspHeader.ReturnCode))
                    {
                        if (saleOrderRspMsg.RspHeader.ReturnCode == RESOURCE_SOLD)
                            throw new KSAException(KSAExceptionCode.Huawei.Huawei_820178);

                        throw new KSAException(KSAExceptionCode.Huawei.Huawei_230149);
                    }
                    // Any response whose return code is not in the handled list counts as success;
                    // the code is not checked further.
                    if (saleOrderRspMsg != null)
                    {
                        // Extra SIM activated successfully.
                        extraSim.ActivationStatus = SimActivationStatus.Activated;
                        extraSim.ModifiedDate = DateTime.UtcNow;
                        await _extraSimOtoOrder.Update(extraSim);
                        _logger.LogTrace($"Successfully activated extra SIM order with ID: {extraSim.Id}.");
                    }
                    #endregion
                    saleOrderRspMsg = null;
                }
                catch (KSAException ex)
                {
                    // Logs the exception code, then records Failed with the current UTC time on
                    // the order.
                    _logger.LogTrace($"Failed to activate extra SIM order with ID: {extraSim.Id}.");
                    _logger.LogError($"Failed to activate extra SIM order with ID: {extraSim.Id} , Code : {ex.Code} , Error : {ex.Message}.");
                    extraSim.ActivationStatus = SimActivationStatus.Failed;
                    extraSim.ModifiedDate = DateTime.UtcNow;
                    await _extraSimOtoOrder.Update(extraSim);
                }
                catch (Exception ex)
                {
                    // Any other exception, including null references and the IsNewPool .Value
                    // call, is recorded as Failed in the same way but without a code.
                    _logger.LogTrace($"Failed to activate extra SIM order with ID: {extraSim.Id}.");
                    _logger.LogError($"Failed to activate extra SIM order with ID: {extraSim.Id} , Error : {ex.Message}.");
                    extraSim.ActivationStatus = SimActivationStatus.Failed;
                    extraSim.ModifiedDate = DateTime.UtcNow;
                    await _extraSimOtoOrder.Update(extraSim);
                }
            }
        }
        /// <summary>
        /// A given clientId is returned as is, without checking the MSISDN. Otherwise the client is
        /// looked up by MSISDN, and a null or empty MSISDN or a missing match throws General_10401.
        /// </summary>
        public async Task<int> ValidateClient(int? clientId, string msisdn)
        {
            if (clientId.HasValue)
                return clientId.Value;
            Client client = null;
            if (!clientId.HasValue && !string.IsNullOrEmpty(msisdn))
            {
                client = await _clientMsisdnRepository.GetClientByPhoneNumber(msisdn.RemoveCountryCode());
            }
            if (client == null)
                throw new KSAException(KSAExceptionCode.General.General_10401);
            return client.Id;
        }

        public async Task DeleteExtraSimOrders(string email)
        {
            Client client = await _clientRepository.GetByEmail(email, false);
            IEnumerable<OtoOrder> Orders = await _otoOrderRepository.GetExtraSimOrders(client.Id);
            // Rows are removed children first: delivery details, then the extra SIM rows, then the
            // order itself.
            foreach (var order in Orders)
            {
                await _deliveryDetailsRepository.DeleteByOrderId(order.Id);
                await _extraSimOtoOrder.DeleteExtraSimOrder(order.Id);
                await _otoOrderRepository.Delete(order);
            }
        }
        /// <summary>
        /// return nationality id based on phoneNumber
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <returns></returns>
        public async Task<string> GetNationalityId(string phoneNumber)
        {
            // Throws Client_20009 both for an empty number and for a number with no client;
            // otherwise it returns the stored national id string.
            Client client = null;
            if (!string.IsNullOrEmpty(phoneNumber))
            {
                client = await _clientMsisdnRepository.GetClientByPhoneNumber(phoneNumber.RemoveCountryCode());
            }
            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.Client_20009);
            return client.NationalityId;
        }

        public async Task UpdateCustomerInformation(UpdateCustomerProfileRequest clientData, int clientId, ServiceLanguage language)
        {
            // The ?. operator lets a null request reach the explicit check below, which throws
            // General_10001.
            clientData?.CleanUpInputs();
            if (clientData == null)
            {
                throw new KSAException(KSAExceptionCode.General.General_10001);
            }
            bool hasActiveAccount = false;
            var client = await _clientRepository.Find(clientId);
            var clientMsisdn = await _clientMsisdnRepository.Get(clientId);

            if (client == null)
            {
                //Throw client not found
                throw new KSAException(KSAExceptionCode.Client.Client_20009);
            }
            // Other active accounts under the same national id that already have a Huawei customer
            // id. The first of them supplies the id when this client has none.
            var activeClients = (await _clientRepository.ActiveAccountsByNationalId(client.NationalityId))
                                        .Where(c => !string.IsNullOrWhiteSpace(c.HuaweiCustomerId));
            if (string.IsNullOrWhiteSpace(client.HuaweiCustomerId))
            {
                if (activeClients.Any())
                {
                    hasActiveAccount = true;
                    client.HuaweiCustomerId = activeClients.FirstOrDefault().HuaweiCustomerId;
                }
                else if (clientMsisdn != null)
                {
                    // Fallback: Huawei is queried by the client's number. A failure is only
                    // logged, which leaves the id empty and hasActiveAccount false.
                    CustomerInformationDTO customerInfo = null;
                    try
                    {
                        customerInfo = await _customerHuaweiService.QueryCustomerInformation(clientMsisdn.PhoneNumber.RemoveCountryCode());
                    }
                    catch (Exception ex)
                    {
                        _logger.LogTrace("Failed while call Query Customer Information ", JsonConvert.SerializeObject(ex));
                    }
                    if (customerInfo != null)
                    {
                        // The id found in either branch is set only in memory; it is saved only if
                        // UpdateClient saves the client.
                        client.HuaweiCustomerId = customerInfo?.CustId.ToString();
                        hasActiveAccount = true;
                    }
                }
            }
            // The email is compared ordinally, nulls included, and the phone counts only when the
            // request supplies one. For example, the same email with an empty request phone keeps
            // isSameData true, so nothing is saved and nothing is sent to Huawei.
            bool isSameData = true;
            //check if data is the same
            if (!string.Equals(client.CommunicationEmail, clientData.CommunicationEmail))
                isSameData = false;
            if (!string.IsNullOrWhiteSpace(clientData.PhoneNumber))
                if (!string.Equals(client.PhoneNumber, clientData.PhoneNumber))
                    isSameData = false;

            await UpdateClient(client, clientData, isSameData, hasActiveAccount);
            // Huawei is updated only for a client that has a customer id and whose data changed,
            // and only the communication email is sent.
            if (!string.IsNullOrWhiteSpace(client.HuaweiCustomerId) && !isSameData)
            {
                CustomerInfo customerInfo = new CustomerInfo
                {
                    CustomerId = client.HuaweiCustomerId,
                    additionalProperty = new AdditionalPropertyDTO
                    {
                        Value = client.CommunicationEmail
                    },
                };
                await _changeCustomerProfileService.ChangeCustomerInfo(customerInfo);
            }
        }
        /// <summary>
        /// Updates the contact data when it changed, and the national id when the client has no Huawei customer and no active account
        /// </summary>
        /// <param name="client"></param>
        private async Task UpdateClient(Client client, UpdateCustomerProfileRequest clientData, bool isSameData, bool hasActiveAccount)
        {
            if (!isSameData)
            {
                client.CommunicationEmail = clientData.CommunicationEmail;
                if (!string.IsNullOrWhiteSpace(clientData.PhoneNumber))
                {
                    client.PhoneNumber = clientData.PhoneNumber;
                }
            }
            bool updateNationalId = false;
            // The national id is replaced only when the request has one, the client still has no
            // Huawei customer id, the values differ and no active account was found. The
            // comparison uses the untrimmed request value, so " 123" against a stored "123" counts
            // as different and triggers a save.
            if (!string.IsNullOrWhiteSpace(clientData.NationalityId) && string.IsNullOrWhiteSpace(client.HuaweiCustomerId) && string.Equals(client.NationalityId, clientData.NationalityId) == false && hasActiveAccount == false)
            {
                updateNationalId = true;
                client.NationalityId = clientData.NationalityId.Trim();
            }
            // A single save covers both kinds of change.
            if (updateNationalId || !isSameData)
                await _clientRepository.Update(client);
        }
        public async Task HandleClientWithoutNID()
        {
            _logger.LogInformation("Background Job HandleClientWithoutNID Started..");
            try
            {
                // Each returned client is tried in turn, and clients without an MSISDN record are
                // skipped.
                var clients = await _clientRepository.GetClientsWithoutNID();
                if (clients != null && clients.Any())
                {
                    _logger.LogInformation($"Found {clients.Count()} clients without National ID @HandleClientWithoutNID");
                    foreach (var client in clients)
                    {
                        ClientMsisdn clientMsisdn = await _clientMsisdnRepository.Get(client.Id);
                        if (clientMsisdn != null)
                        {
                            try
                            {
                                var customerInfoProperties = await _customerHuaweiService.QueryCustomerInformation(clientMsisdn.PhoneNumber.RemoveCountryCode());
                                if (customerInfoProperties.Certificate != null && customerInfoProperties.Certificate.IdNum != null)
                                {
                                    // The certificate number from Huawei is decoded with the
                                    // Huawei encryption key and stored as the national id.
                                    client.NationalityId = EncryptionHelper.Decode(customerInfoProperties.Certificate.IdNum, _appSettings.Huawei.EncryptionKey, 10);
                                    await _clientRepository.Update(client);
                                    _logger.LogInformation($"Successfully updated National ID of client with id: {client.Id} @HandleClientWithoutNID");
                                }
                                else
                                    _logger.LogTrace($"Couldn't find Certificate value in queryCustomerInfo response, for client with id: {client.Id} @HandleClientWithoutNID");
                            }
                            catch (Exception ex)
                            {
                                // A failed query is logged and the client is skipped; continue
                                // also skips the pause below.
                                _logger.LogTrace($"Failed to query customerInfo with id: {client.Id} @HandleClientWithoutNID", ex);
                                continue;
                            }
                        }
                        // Thread.Sleep blocks the worker thread for 100 ms between clients instead
                        // of awaiting a delay.
                        System.Threading.Thread.Sleep(100);
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the per-client handler reach here, such as the client list
                // query; they are logged and not rethrown.
                _logger.LogTrace("Failed to query clients without NID for @HandleClientWithoutNID bg job", ex);
            }
        }

        public async Task<ClientPool> CheckClientPool(string email)
        {
            // An empty email throws Email_470002, and an email with no client throws Client_20029.
            if (string.IsNullOrEmpty(email))
                throw new KSAException(KSAExceptionCode.Email.Email_470002);

            Client client = await _clientRepository.GetClientByEmail(email);

            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.Client_20029);

            // IsNewPool is passed through as stored, including when it is null.
            return new ClientPool(client.IsNewPool);
        }

        public async Task<bool> ValidateMsisdnWithClientId(int? clientId, string msisdn)
        {
            if (!clientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.Client.Client_20024);
            }
            IEnumerable<ClientMsisdn> clientMsisdns = await _clientMsisdnRepository.GetAllClientMsisdns(clientId.Value);

            // Both numbers lose the country code before comparing, so a number matches whether or
            // not it was stored with the code. A null or empty list returns false.
            if (clientMsisdns == null || !clientMsisdns.Any(c => c.PhoneNumber.RemoveCountryCode() == msisdn.RemoveCountryCode()))
            {
                //msisdn isn't under this account
                return false;
            }
            return true;
        }

        public async Task<IEnumerable<ClientMsisdn>> GetAllClientMsisdns(int? clientId)
        {
            // Same missing-id rule as ValidateMsisdnWithClientId, throwing Client_20024.
            if (!clientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.Client.Client_20024);
            }
            return await _clientMsisdnRepository.GetAllClientMsisdns(clientId.Value);
        }

        public async Task<IEnumerable<LineTerminationReasonDto>> GetCancelLineReasons(ServiceLanguage language)
        {
            List<LineTerminationReasonDto> reasons = new();
            var allReasons = await _reasonRepository.GetAll();
            if (allReasons != null && allReasons.Any())
            {
                foreach (var reason in allReasons)
                {
                    // English selects ReasonEn, and every other language gets ReasonAr.
                    string res = language == ServiceLanguage.English ? reason.ReasonEn : reason.ReasonAr;
                    reasons.Add(new LineTerminationReasonDto() { reasonId = reason.Id, reason = res });
                }
            }
            // reasons is never null here, so the method returns a list, which is empty when no
            // reasons exist.
            if(reasons != null)
            {
                return reasons;
            }
            return null;
        }
        #region CachingMethods


        public async Task<IEnumerable<SecondaryPlan>> GetCachedSecondaryPlans()
        {
            // SECONDARYPLAN_CACHE_KEY

            var cacheKey = SECONDARYPLAN_CACHE_KEY;
            // With free caching on, the entry is removed first, so the factory below runs on every
            // call.
            if (_appSettings.General.CachingEnableFreeCache) _cache.Remove(cacheKey);
            // GetOrCreateAsync runs the factory only on a cache miss, with expiry taken from the
            // General day settings. For example, absolute 7 and sliding 1 keep an entry at most 7
            // days and drop it after a day without reads.
            return await _cache.GetOrCreateAsync(cacheKey, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));
                return await _secondaryPlanRepository.GetAll();
            });
        }

        #endregion

    }
}
