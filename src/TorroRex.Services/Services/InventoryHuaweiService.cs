/*
 * Handles number-inventory work over an XML inventory endpoint: number tiers for a plan, searches
 * for available numbers, SIM status checks, and picking or unpicking numbers. Most calls first
 * load the client and decide its IsNewPool flag, which is passed to the base Post helper as
 * isNewPool. The two header overrides at the end build the XML request header. One uses the
 * standard inventory settings and the other uses the new-pool settings. For eSIM searches, every
 * number returned is picked at once through QueryOperateMsisdn. That method checks the number
 * again in the pool, posts the operation, and updates the picked-number log.
 */
using System.Linq;
using TorroRex.Common.Exceptions;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.AspNetCore.Http;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using TorroRex.Entities.Database.Models.InventoryServices;
using Microsoft.Extensions.Logging;
using System;
using TorroRex.Entities.API.Models.MappingModels;
using System.Threading.Tasks;
using System.Collections.Generic;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Common.Extensions;

namespace TorroRex.Services.Services
{
    public class InventoryHuaweiService : BaseHuaweiService, IInventoryHuaweiService
    {
        /// <summary>
        /// Only AvailableNumberTiers uses this, to build the number categories for a plan.
        /// </summary>
        readonly IMappingService _mappingService;

        readonly IPrimaryPlanRepository _primaryPlanRepository;
        readonly IClientMsisdnRepository _clientMsisdnRepository;
        readonly IPickedMsisdnLogRepository _pickedMsisdnLogRepository;
        readonly IClientRepository _clientRepository;

        /// <summary>
        /// Repositories and the mapping service are resolved from the provider through extension
        /// methods. The cache and the HTTP context accessor go only to the base class.
        /// </summary>
        public InventoryHuaweiService(
            IServiceProvider serviceProvider,
            IMemoryCache memoryCache,
            IHttpContextAccessor httpContextAccessor) : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            _mappingService = serviceProvider.GetMappingService();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _clientRepository = serviceProvider.GetClientRepository();
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _pickedMsisdnLogRepository = serviceProvider.GetPickedMsisdnLogRepository();
        }

        public async Task<NumberCategoryMobileResponseDTO> AvailableNumberTiers(int planId, ServiceLanguage language, int? clientId)
        {
            // A planId of 0 is rejected before any lookup. A plan id that does not exist is
            // rejected after the lookup, with the same error code.
            if (planId == default)
                throw new KSAException(KSAExceptionCode.Plan.Plan_Id_NotFound);

            var primaryPlan = await _primaryPlanRepository.Find(planId);

            if (primaryPlan == null)
                throw new KSAException(KSAExceptionCode.Plan.Plan_Id_NotFound);

            var response = new NumberCategoryMobileResponseDTO
            {
                DefaultVanityLevel = primaryPlan.DefaultVanityLevel
            };

            // The categories depend on the plan, the language and the optional client. The default
            // vanity level is copied from the plan unchanged.
            response.Categories = await _mappingService.GetNumberCategories(primaryPlan, language, clientId);

            return response;

        }

        public async Task<QueryAvailableNumbersDTO> QueryAvailableNumbers(BrireroSimType simType, string pattern, NumberTiers numberLevel, int count, int clientId)
        {
            // When vanity numbers are disabled in configuration, only WildPlatinum searches go
            // ahead. Any other tier returns an empty list before the client is loaded or the
            // endpoint is called.
            if (!Configurations.General.ShowVanityNumbers && numberLevel != NumberTiers.WildPlatinum)

                return new QueryAvailableNumbersDTO(new List<long>());


            // This is true only when Environment is exactly "Staging" (an ordinal, case-sensitive
            // comparison). The message builder receives it.
            bool envFlag = Configurations.General.Environment == "Staging" ? true : false;
            Client client = await _clientRepository.Get(clientId);

            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.ClientNotFound);

            var clientMSISDN = await _clientMsisdnRepository.Get(clientId);

            // A client with a MSISDN record is always moved to the new pool. A client without one
            // is moved only when its flag is still unset and the SIM is an eSIM. Otherwise the
            // flag stays as it is, and a null flag is treated as false below. Example: no MSISDN
            // record, IsNewPool null, physical SIM gives null, so the old pool is used.
            if (clientMSISDN == null)
            {
                if (client.IsNewPool == null)
                {
                    if (simType == BrireroSimType.ESIM)
                    {
                        client.IsNewPool = true;
                        await _clientRepository.Update(client);
                    }
                }
            }
            else
            {
                client.IsNewPool = true;
                await _clientRepository.Update(client);
            }

            _logger.LogInformation((client.IsNewPool ?? false) ? "New Pool Get available numbers {clientId}" : "Old Pool Get available numbers {clientId}" , clientId);
            var response = await Post<QueryAvailableNumber_Rsp, QueryAvailableNumberRspMsg>(
               "apiaccess/InventoryService/InventoryService",
               HuaweiMessageBuilder.AvailableNumberMessage(simType, pattern, numberLevel, count, envFlag),
               "2",
               isRequestedFromQueryAvailableNumbers: false,
               isNewPool: client.IsNewPool ?? false,
               isRequestedFromReserveMsisdn: true);


            // Each eSIM number is picked before it is added to the result. If a pick throws, the
            // loop stops, and the numbers picked before it stay picked.
            if (simType == BrireroSimType.ESIM)
            {
                var numbers = new List<long>();

                if (response != null && response.AvailableNumberList != null && response.AvailableNumberList.Any())
                {
                    var msisdnList = response.AvailableNumberList.Select(x => x.ServiceNumber.ToString());

                    foreach (var number in msisdnList)
                    {
                        await QueryOperateMsisdn(MsisdnOperationType.Pick, number, clientId, simType);
                        numbers.Add(long.Parse(number));
                    }
                }
                // An eSIM search that yields nothing throws an error instead of returning an empty
                // list.
                if (!numbers.Any())
                    throw new KSAException(KSAExceptionCode.Huawei.NoAvailableNumbers);

                return new QueryAvailableNumbersDTO(numbers);

            }

            // For other SIM types, the service numbers are returned without picking. A null list
            // becomes an empty one.
            return new QueryAvailableNumbersDTO(response.AvailableNumberList?.Select(x => x.ServiceNumber) ?? new List<long>());
        }


        /// <summary>
        /// This runs the same pool search as QueryAvailableNumbers but has no vanity-config gate,
        /// and the tier may be null. It returns the raw number records, including their Level.
        /// IsNewPool is decided the same way, but only on the in-memory client: nothing here calls
        /// Update. QueryOperateMsisdn uses this method to confirm a number and read its tier.
        /// </summary>
        public async Task<QueryAvailableNumberRspMsgAvailableNumber[]> GetAvailableNumbers(BrireroSimType simType, string pattern, NumberTiers? numberLevel, int count, int clientId)
        {
            bool envFlag = Configurations.General.Environment == "Staging" ? true : false;
            Client client = await _clientRepository.Get(clientId);
            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.ClientNotFound);
            var clientMSISDN = await _clientMsisdnRepository.Get(clientId);

            if (clientMSISDN == null)
            {
                if (client.IsNewPool == null)
                {
                    if (simType == BrireroSimType.ESIM)
                    {
                        client.IsNewPool = true;
                    }
                }
            }
            else
            {
                client.IsNewPool = true;
            }

            _logger.LogInformation((client.IsNewPool ?? false) ? "New Pool Get available numbers {clientId}" : "Old Pool Get available numbers {clientId}", clientId);

            var response = await Post<QueryAvailableNumber_Rsp, QueryAvailableNumberRspMsg>(
               "apiaccess/InventoryService/InventoryService",
               HuaweiMessageBuilder.AvailableNumberMessage(simType, pattern, numberLevel, count, envFlag),
               "2",
               isRequestedFromQueryAvailableNumbers: false,
               isNewPool: client.IsNewPool ?? false,
               isRequestedFromReserveMsisdn: true);
            // The array comes straight from the reply and may be null.
            return response.AvailableNumberList;
        }


        public async Task<QuerySIMStatusDTO> QuerySIMStatus(string iccid, int clientId, string puk = null)
        {
            Client client = null;
            // A clientId of 0 skips the client lookup and always uses the new pool. Any other id
            // must match an existing client, whose flag then decides the pool.
            if (clientId!=0)
                client = await _clientRepository.Get(clientId) ?? throw new KSAException(KSAExceptionCode.Client.ClientNotFound);

            var response = await Post<QuerySIMStatus_Rsp, QuerySIMStatusRspMsg>(
               "apiaccess/InventoryService/InventoryService",
               HuaweiMessageBuilder.SIMStatusMessage(iccid, puk),
               "2",
               isRequestedFromQueryAvailableNumbers: false,
               isNewPool: clientId == 0 ? true : client.IsNewPool ?? false,
               isRequestedFromReserveMsisdn: false);

            // If the endpoint reports that no SIM exists for the ICCID, with the optional PUK, a
            // wrong-ICCID-or-PUK error is thrown.
            if (!response.SIMExists)
                throw new KSAException(KSAExceptionCode.Huawei.WrongICCIDOrWrongPUK);

            return new QuerySIMStatusDTO(response.SIMDetails);
        }

        public async Task<QueryOperateMsisdnDTO> QueryOperateMsisdn(MsisdnOperationType operationType, string msisdn, int clientId, BrireroSimType simType)
        {
            // The country code is stripped first, so the pool search, the string comparison and
            // the log entries all use the same local form.
            msisdn = msisdn.RemoveCountryCode();

            var client = await _clientRepository.Get(clientId);
            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.ClientNotFound);


            // The number itself is used as the search pattern, with the default (null) tier and a
            // count of 1. A record is accepted only if its ServiceNumber, as a string, equals the
            // stripped number exactly.
            var numberInPool = await GetAvailableNumbers(simType, msisdn, default, 1, clientId);
            var pickedNumber = numberInPool?.FirstOrDefault(n => n.ServiceNumber.ToString() == msisdn.RemoveCountryCode());

            if (pickedNumber == null)
            {
                _logger.LogError("Msisdn {msisdn} does not exist in available numbers for client {clientId}.", msisdn, clientId);
                throw new KSAException(KSAExceptionCode.Huawei.UnpickMsisdnUnsuccessful);
            }

            // The operation is posted before the log is touched, so if Post throws, the log is
            // left as it was.
            var response = await Post<OperateMsisdn_pick_Rsp, OperateMsisdnPickRspMsg>(
                "apiaccess/InventoryService/InventoryService",
                 HuaweiMessageBuilder.OperateMSISDNMessage(operationType, msisdn),
                 "2",
                 isRequestedFromQueryAvailableNumbers: false,
                 isNewPool: client.IsNewPool ?? false,
                 isRequestedFromReserveMsisdn: false);

            if (operationType == MsisdnOperationType.Pick)
            {
                // The tier is taken from the matched pool record's Level, cast through int to
                // NumberTiers. The row is stored with the client's Guid.
                var LogMsisdn = new PickedMsisdnLog()
                {
                    ClientId = clientId,
                    Msisdn = msisdn,
                    NumberTier = (NumberTiers)(int)pickedNumber.Level,
                    IsPick = true,
                };

                await _pickedMsisdnLogRepository.Add(LogMsisdn, client.Guid);

                _logger.LogInformation("Logged Picking the msisdn: {msisdn} for the client: {clientId}.", msisdn, clientId);

            }
            else
            {

                // Unpicking looks up the existing picked entry for this number and client. It
                // marks the entry as not picked and stamps ModifiedDate in UTC. A missing entry is
                // only logged, and the endpoint's result is still returned.
                var existingInPickedLog = await _pickedMsisdnLogRepository.GetPickedByMsisdnAndClientId(msisdn, clientId);

                if (existingInPickedLog != null)
                {
                    existingInPickedLog.IsPick = false;
                    existingInPickedLog.ModifiedDate = DateTime.UtcNow;
                    await _pickedMsisdnLogRepository.Update(existingInPickedLog);

                    _logger.LogInformation("Logging Unpicking the msisdn: {msisdn} for the client: {clientId}.", msisdn, clientId);

                }
                else
                {
                    _logger.LogError("No log entry found in [PickedMsisdnLog] for msisdn {msisdn} and client {clientId} during unpick operation.", msisdn, clientId);
                }
            }

            return new QueryOperateMsisdnDTO(response.Result);
        }

        /// <summary>
        /// These numbers are unpicked one after another, with no client lookup, pool check or log
        /// update. The pool choice comes from the UseNewPool setting. Each result is paired with
        /// the number as the caller passed it, before its country code was stripped, and results
        /// keep the input order.
        /// </summary>
        public async Task<List<UnpickMsisdnDTO>> UnpickMsisdnList(List<string> msisdnList)
        {
            var QueryOperateMsisdnDTO = new List<UnpickMsisdnDTO>();

            foreach (var msisdn in msisdnList)
            {
                var response = await Post<OperateMsisdn_pick_Rsp, OperateMsisdnPickRspMsg>(
                "apiaccess/InventoryService/InventoryService",
                 HuaweiMessageBuilder.OperateMSISDNMessage(MsisdnOperationType.Unpick, msisdn.RemoveCountryCode()),
                 "2",
                 isRequestedFromQueryAvailableNumbers: false,
                 isNewPool: Configurations.HuaweiNewPool.UseNewPool,
                 isRequestedFromReserveMsisdn: false);

                QueryOperateMsisdnDTO.Add(new UnpickMsisdnDTO(msisdn, response.Result));
            }

            return QueryOperateMsisdnDTO;
        }

        protected override async Task<string> ConstructRequestHeader(string timeType, bool isRequestedFromQueryAvailableNumbers = false)
        {
            string elementValue;

            // Preproduction always sends a fixed OperatorId. Otherwise, the query-pool operator is
            // sent only when isRequestedFromQueryAvailableNumbers is true, and the element is left
            // out (empty) in every other case.
            if (Configurations.General.IsPreproduction())
                elementValue = "<com:OperatorId>Tariq</com:OperatorId>";
            else if (isRequestedFromQueryAvailableNumbers)
                elementValue = " <com:OperatorId>" + Configurations.Huawei.HuaweiQueryNumberPool + "</com:OperatorId>";
            else
                elementValue = "";

            // Placeholder {8} holds the optional OperatorId element. Each header gets a fresh
            // transaction id from RandomIdService and the local time formatted as yyyyMMddHHmmss.
            return String.Format(@"<com:ReqHeader>
                    <com:Version>{0}</com:Version>
                    <com:TransactionId>{1}</com:TransactionId>
                    <com:Channel>{2}</com:Channel>
                    <com:PartnerId>{3}</com:PartnerId>
                    <com:ReqTime>{4}</com:ReqTime>
                    <com:TimeFormat>
                        <com:TimeType>{5}</com:TimeType>
                    </com:TimeFormat>
                    <com:AccessUser>{6}</com:AccessUser>
                    <com:AccessPassword>{7}</com:AccessPassword>
					{8}
                </com:ReqHeader>",
                Configurations.Huawei.Version,
                await RandomIdService.RandomId(),
                Configurations.Huawei.Channel,
                Configurations.Huawei.PartnerId,
                DateTime.Now.ToString("yyyyMMddHHmmss"),
                timeType,
                Configurations.Huawei.AccessUser,
                Configurations.Huawei.AccessPassword,
                elementValue);
        }

        protected override async Task<string> ConstructNewRequestHeader(string timeType)
        {
            _logger.LogInformation("New Pool ");

            // The new-pool header always includes OperatorId. Channel and AccessUser come from the
            // new-pool settings, while Version, PartnerId and AccessPassword still come from the
            // standard settings.
            string elementValue = " <com:OperatorId>" + Configurations.HuaweiNewPool.OperatorId + "</com:OperatorId>";
            return String.Format(@"<com:ReqHeader>
                    <com:Version>{0}</com:Version>
                    <com:TransactionId>{1}</com:TransactionId>
                    <com:Channel>{2}</com:Channel>
                    <com:PartnerId>{3}</com:PartnerId>
                    <com:ReqTime>{4}</com:ReqTime>
                    <com:TimeFormat>
                        <com:TimeType>{5}</com:TimeType>
                    </com:TimeFormat>
                    <com:AccessUser>{6}</com:AccessUser>
                    <com:AccessPassword>{7}</com:AccessPassword>
                    {8}
                </com:ReqHeader>",
                Configurations.Huawei.Version,
                await RandomIdService.RandomId(),
                Configurations.HuaweiNewPool.Channel,
                Configurations.Huawei.PartnerId,
                DateTime.Now.ToString("yyyyMMddHHmmss"),
                timeType,
                Configurations.HuaweiNewPool.AccessUser,
                Configurations.Huawei.AccessPassword,
                elementValue);
        }
    }
}
