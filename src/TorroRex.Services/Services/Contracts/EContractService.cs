/*
 * Creates, rebuilds, approves and renders electronic contracts for client orders. FormEContract
 * checks the chosen number, prices its category, stores an unapproved EContract and returns draft
 * items. GetContract loads the order, plans, commitment, extra SIM and promissory note and builds
 * the full item list, and Approve sets the approval flag. The PDF methods load the same contract,
 * order, plan, client, address and nationality and pass them to IPdfService. GeneratePdf writes
 * the file, while GetPdf and DownloadContract read it back and treat a null stream as a missing
 * file. All methods that need nationalities share one memory-cache entry through
 * GetCachedNationalities.
 */
using System.IO;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.CommitmentModels;
using TorroRex.Entities.API.Models.EContractModels;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.PlanModels.Base;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Strategies.Email;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using TorroRex.Common.Extensions;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Contract entry point for the client flow; every query or write goes through the repositories
    /// and services held below, and the class keeps no per-request state between calls.
    /// </summary>
    public class EContractService : BaseService, IEContractService
    {
        /// <summary>
        /// All dependencies are resolved once in the constructor from the service provider passed
        /// to the base class.
        /// </summary>
        private readonly IClientRepository _clientRepository;
        private readonly IClientAddressRepository _clientAddressRepository;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly ISecondaryPlanRepository _secondaryPlanRepository;
        private readonly IMappingRepository _mappingRepository;
        private readonly IEContractRepository _eContractRepository;
        private readonly IOtoOrderRepository _orderRepository;
        private readonly IPdfService _pdfService;
        private readonly INationalityRepository _nationalityRepository;
        private readonly IEmailSendingStrategy<EContractPdfEmailData> _eContractEmailSendingStrategy;
        private readonly ILogger<EContractService> _logger;
        private readonly ICommitmentRepository _commitmentRepository;
        private readonly IExtraSimOtoOrderRepository _extraSimOtoOrderRepository;
        private readonly IPromissoryNoteRepository _promissoryNoteRepository;
        private readonly IGlobalSettingsService _settingsService;
        private readonly IPickedNumberValidatorService _pickedNumberValidatorService;
        private readonly INumberPortabilityRepository _portabilityRepository;
        /// <summary>
        /// The single cache key for the full nationality list, so every contract and PDF method
        /// reads the same cached collection.
        /// </summary>
        private const string NATIONALITY_KEY = "Nationality:get-all#";


        /// <summary>
        /// Most dependencies come from extension getters on the provider, while the logger is
        /// fetched with GetRequiredService, which throws if no logger is registered.
        /// </summary>
        public EContractService(IServiceProvider serviceProvider,
            IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _clientRepository = serviceProvider.GetClientRepository();
            _clientAddressRepository = serviceProvider.GetClientAddressRepository();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _secondaryPlanRepository = serviceProvider.GetSecondaryPlanRepository();
            _mappingRepository = serviceProvider.GetMappingRepository();
            _eContractRepository = serviceProvider.GetEContractRepository();
            _orderRepository = serviceProvider.GetOtoOrderRepository();
            _pdfService = serviceProvider.GetPdfService();
            _nationalityRepository = serviceProvider.GetNationalityRepository();
            _eContractEmailSendingStrategy = serviceProvider.GetEContractPdfEmailStrategy();
            _commitmentRepository = serviceProvider.GetCommitmentRepository();
            _extraSimOtoOrderRepository = serviceProvider.GetExtraSimOtoOrderRepository();
            _settingsService = serviceProvider.GetGlobalSettingsService();
            _logger = serviceProvider.GetRequiredService<ILogger<EContractService>>();
            _promissoryNoteRepository = serviceProvider.GetPromissoryNoteRepository();
            _pickedNumberValidatorService = serviceProvider.GetPickedNumberValidatorService();
            _portabilityRepository = serviceProvider.GetNumberPortabilityRepository();
        }

        public async Task<EContractDTO> FormEContract(int clientId, ServiceLanguage language, FormEContractRequest request)
        {
            // A missing client stops the flow with EContract_0001 before anything is stored.
            var client = await _clientRepository.Find(clientId);
            if (client is null) throw new KSAException(KSAExceptionCode.EContract_0001);
            
            _logger.LogTrace("Forming contract, found client {cl}", client.Id);

            // The primary plan is loaded even when a secondary plan is chosen, because its
            // PaymentType decides hasCommitment and the builder receives it as well.
            var primaryPlanDb = await _primaryPlanRepository.Find(request.SelectedPlanId);
            // A SecondaryPlanId of null or 0 both mean no secondary plan; with 0 the draft is
            // priced from the primary plan.
            GenericPlanModel plan = request.SecondaryPlanId == null || request.SecondaryPlanId == 0
                ? new GenericPlanModel(primaryPlanDb)
                : new GenericPlanModel(await _secondaryPlanRepository.Find((int) request.SecondaryPlanId));

            if (plan is null) throw new KSAException(KSAExceptionCode.EContract_0002);

            _logger.LogTrace("Forming contract, found plan {cl}", plan.Id);

            // Number checks run only when a number was picked; without one the requested category
            // is used unchanged.
            if (!string.IsNullOrWhiteSpace(request.SelectedMsisdn))
            {
                // After the country code is stripped, a number not starting with "57" has its
                // category forced to International, overriding what the client sent, and skips
                // validation.
                if (!request.SelectedMsisdn.RemoveCountryCode().StartsWith("57")) // international 
                {
                    request.SelectedNumberCategory = NumberTiers.International;
                }
                else
                {
                    // A number that already has a porting record skips picked-number validation;
                    // otherwise the validator receives the number without its country code, plus
                    // the client id and Guid and the requested category.
                    if (!await _portabilityRepository.PortingForNumberExists(request.SelectedMsisdn.ToSaudiNationalNumber()))
                    {
                        await _pickedNumberValidatorService.Validate(
                            request.SelectedMsisdn.RemoveCountryCode(), clientId, client.Guid,
                            request.SelectedNumberCategory);
                    }  
                }
            }

            // The category may be absent only for the Lucky tier, which then gets a price of 0;
            // any other tier without an active category throws EContract_0003.
            var numberCategory = await _mappingRepository.GetActiveNumberCategory(request.SelectedNumberCategory);
            _logger.LogTrace("Forming contract, found category {cl}", numberCategory?.Id);

            if (numberCategory is null && request.SelectedNumberCategory != NumberTiers.Lucky)
                throw new KSAException(KSAExceptionCode.EContract_0003);

            decimal buffCategoryPrice = 0;

            // The stored price is the pre-discount amount only when the discount is real:
            // HasDiscount true, AmountBeforeDiscount 100 and Price 80 stores 100, while
            // AmountBeforeDiscount 0 or 70 stores 80.
            if (numberCategory?.HasDiscount == true 
                && numberCategory.AmountBeforeDiscount != 0
                && numberCategory.AmountBeforeDiscount > numberCategory.Price)
            {
                buffCategoryPrice = numberCategory.AmountBeforeDiscount;
            }
            else
            {
                buffCategoryPrice = numberCategory?.Price ?? 0;
            }

            // The contract is saved first so that its Id and ContractId exist for the draft, and
            // it stays unapproved until Approve runs for its order.
            var contract = await _eContractRepository.Add(new EContract
            {
                ClientId = client.Id,
                SelectedPlanId = plan.Id,
                SelectedPlanPrice = plan.Price,
                SelectedNumberCategory = request.SelectedNumberCategory,
                SelectedCategoryPrice = buffCategoryPrice,
                SelectedMsisdn = request.SelectedMsisdn,
                IsApproved = false,
                CreatedAt = DateTime.UtcNow,
            });

            var commitment = await _promissoryNoteRepository.GetPromissoryByMsisdnAndClientId(request.SelectedMsisdn,
                client.Id, PromissoryNoteStatus.Pending);
            var address = await _clientAddressRepository.GetNationalAddress(client.Id);
            bool hasCommitment = commitment != null && primaryPlanDb.PaymentType == PaymentType.Prepaid;
            // The returned DTO carries the stored contract's Id, while the item list is built from
            // the in-memory plan, category and client.
            var dto = new EContractDTO
            {
                Id = contract.Id,
                Items = EContractBuilder.BuildEContractDraft(plan, numberCategory, client, request.SelectedMsisdn,
                    contract.ContractId, primaryPlanDb, hasCommitment, language, address)

            };
            return dto;
        }

        /// <summary>
        /// Rebuilds the full contract for an order, throwing EContract_0004 when the order has no
        /// contract.
        /// </summary>
        public async Task<EContractDTO> GetContract(int orderId, ServiceLanguage language)
        {
            var contract = await _eContractRepository.GetByOrderId(orderId);
            if (contract is null) throw new KSAException(KSAExceptionCode.EContract_0004);

            var order = await _orderRepository.Find(contract.AssociatedOrderId);
            // The primary plan comes from the order's SelectedPlanId, not from the contract's
            // stored plan id.
            var plan = await _primaryPlanRepository.Find((int) order.SelectedPlanId);
            _logger.LogTrace("Forming contract, found plan {cl}",
                System.Text.Json.JsonSerializer.Serialize(plan));
            GenericPlanModel genericPlan = order.SecondaryPlanId == null || order.SecondaryPlanId == 0
                ? new GenericPlanModel(plan)
                : new GenericPlanModel(
                    await _secondaryPlanRepository.Find((int) order.SecondaryPlanId));

            if (genericPlan is null) throw new KSAException(KSAExceptionCode.EContract_0002);
            _logger.LogTrace("Forming contract, genericPlan {cl}",
                System.Text.Json.JsonSerializer.Serialize(genericPlan));

            // The address is looked up by the order's client, while the client record comes from
            // the contract's ClientId.
            var address = await _clientAddressRepository.GetNationalAddress(order.ClientId);
            var client = await _clientRepository.Find(contract.ClientId);
            // The same international override as in FormEContract, applied to the loaded entity
            // and without number validation.
            if (!string.IsNullOrWhiteSpace(contract.SelectedMsisdn))
            {
                if (!contract.SelectedMsisdn.RemoveCountryCode().StartsWith("57")) // international
                {
                    contract.SelectedNumberCategory = NumberTiers.International;
                }
            }

            var numberCategory = await _mappingRepository.GetActiveNumberCategory(contract.SelectedNumberCategory);
            // The category price is reset to the current Price rather than the pre-discount amount
            // chosen in FormEContract; this method changes only the loaded instance and makes no
            // Update call.
            contract.SelectedCategoryPrice = numberCategory?.Price ?? 0;

            // Yields null when the client's Nationality id is not in the cached list, and that
            // null is passed on to the builder.
            var nationality = (await GetCachedNationalities()).FirstOrDefault(c => c.Id == client.Nationality);

            _logger.LogTrace("Forming contract, commitment {cl}",
                plan.Id);
            // Commitment terms are keyed by plan id and category, falling back to the contract's
            // tier when no active category was found.
            var commitment =
                await _commitmentRepository.GetClientPlan(plan.Id,
                    numberCategory?.Category ?? contract.SelectedNumberCategory);
            _logger.LogTrace("Forming contract, commitment {cl}",
                System.Text.Json.JsonSerializer.Serialize(commitment));
            var extraSim = await _extraSimOtoOrderRepository.FindByOrderId(order.Id);

            var configSettings = await _settingsService.GetSettings();
            // MonthlyCost on the loaded primary plan is overwritten with the generic plan's price
            // converted by the HuaweiRate setting, so a chosen secondary plan's price is what the
            // builder sees.
            plan.MonthlyCost =
                genericPlan.Price.ConvertHuaweiPrice(configSettings[SettingsType.HuaweiRate]);

            // Only the existence of a pending note for the client matters here, with no match on
            // number or payment type, unlike FormEContract.
            var promissoryNote = await _promissoryNoteRepository.GetByClientId(client.Id, PromissoryNoteStatus.Pending);
            
            var dto = new EContractDTO
            {
                Id = contract.Id,
                Items = EContractBuilder.BuildEContract(genericPlan, plan, numberCategory, client, address, contract, nationality,
                    commitment, extraSim, promissoryNote != null, language)
            };
            return dto;
        }

        /// <summary>
        /// Marks the order's contract approved and persists it, throwing EContract_0006 when the
        /// order has no contract.
        /// </summary>
        public async Task Approve(int orderId)
        {
            var contract = await _eContractRepository.GetByOrderId(orderId);
            if (contract is null) throw new KSAException(KSAExceptionCode.EContract_0006);

            contract.IsApproved = true;
            await _eContractRepository.Update(contract);
        }

        /// <summary>
        /// Returns the stored PDF as an open stream for the order's contract; the caller owns that
        /// stream.
        /// </summary>
        public async Task<FileStream> GetPdf(int orderId, int? addressId, ServiceLanguage language)
        {
            var contract = await _eContractRepository.GetByOrderId(orderId);
            var order = await _orderRepository.Find(contract.AssociatedOrderId);
            var plan = await _primaryPlanRepository.Find(contract.SelectedPlanId);
            var client = await _clientRepository.Find(contract.ClientId);
            // The address comes from the given id and is null when none is passed, whereas the
            // other PDF methods use the client's national address.
            ClientAddress? address = addressId.HasValue ? await _clientAddressRepository.Find((int) addressId) : null;
            var nationality = (await GetCachedNationalities()).FirstOrDefault(c => c.Id == client.Nationality);
            // The boolean flag is false when the nationality is null, because the null-conditional
            // comparison yields false.
            return _pdfService.GetEContractPdfData(language, contract, plan, client, address, order,
                nationality?.SematiNationalityId == 113, nationality);
        }

        /// <summary>
        /// Loads the same data as GetPdf, but with the national address, and asks the PDF service
        /// to write the file.
        /// </summary>
        public async Task GeneratePdf(int orderId, ServiceLanguage language)
        {
            var contract = await _eContractRepository.GetByOrderId(orderId);
            var order = await _orderRepository.Find(contract.AssociatedOrderId);
            var plan = await _primaryPlanRepository.Find(contract.SelectedPlanId);
            var client = await _clientRepository.Find(contract.ClientId);
            var address = await _clientAddressRepository.GetNationalAddress(client.Id);
            var nationality = (await GetCachedNationalities()).FirstOrDefault(c => c.Id == client.Nationality);

            //save the server ip to use later in downloading eContract pdf
            await _eContractRepository.UpdateEContractServerIP(contract);

            // Nothing from the PDF service is returned, so callers learn of the file only by
            // reading it later through GetPdf or DownloadContract.
            _pdfService.GenerateEContractPdf(language, contract, plan, client, address, order,
                nationality?.SematiNationalityId == 113, nationality);
        }

        /// <summary>
        /// Looks the contract up by its ContractId string instead of an order id and returns the
        /// PDF's bytes.
        /// </summary>
        public async Task<byte[]> DownloadContract(string contractId, ServiceLanguage language)
        {
            var contract = await _eContractRepository.GetByContractId(contractId);
            var order = await _orderRepository.Find(contract.AssociatedOrderId);
            var plan = await _primaryPlanRepository.Find(contract.SelectedPlanId);
            var client = await _clientRepository.Find(contract.ClientId);
            var address = await _clientAddressRepository.GetNationalAddress(client.Id);
            var nationality = (await GetCachedNationalities()).FirstOrDefault(c => c.Id == client.Nationality);

            var stream = _pdfService.GetEContractPdfData(language, contract, plan, client, address, order,
                nationality?.SematiNationalityId == 113, nationality);

            // A null stream means no generated file exists for this contract, which is logged and
            // raised as EContract_0006.
            if (stream == null)
            {
                _logger.LogError("E-Contract pdf file was not found for this contract id : " + contractId + ".");
                throw new KSAException(KSAExceptionCode.EContract_0006);
            }

            return ConvertstreamToBytes(stream);
        }

        /// <summary>
        /// Reads in 32-byte chunks and keeps only the bytes read each time, so a 70-byte file
        /// yields 32, 32 and then 6 bytes with no leftovers from the buffer.
        /// </summary>
        private static byte[] ConvertstreamToBytes(FileStream stream)
        {
            var bytes = new List<byte>();
            var buffer = new byte[32];
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                bytes.AddRange(buffer.Take(read));
            }

            var result = bytes.ToArray();
            // The stream is closed after a full read, so callers must not reuse it.
            stream.Close();
            return result;
        }

        public async Task SendContractEmail(ServiceLanguage language, int orderId, int? clientAddressId, int clientId)
        {
            // The client is loaded before the try block so the catch handler can put its email and
            // phone number in the log.
            var client = await _clientRepository.Find(clientId);
            try
            {
                var eContractPdfData = await GetPdf(orderId, clientAddressId, language);
                // A missing PDF is logged and the method returns without sending or throwing, so
                // callers cannot tell this case from success.
                if (eContractPdfData == null)
                {
                    _logger.LogError("E-Contract pdf file was not found for client: " + client?.Email + ".");
                    return;
                }
                _logger.LogTrace(string.Format("ACTIVATION COMPLETED FOR CLIENT {0} REGISTRATION PHONE NUMBER {1} PDF: {2}",
                    client?.Email, client.PhoneNumber, eContractPdfData?.Length));
                _logger.LogTrace("SENDMAIL TO: " + client?.Email);

                // The open PDF stream and the client record are handed together to the email
                // strategy.
                EContractPdfEmailData data = new EContractPdfEmailData
                {
                    EContractPdf = eContractPdfData,
                    Client = client
                };
                await _eContractEmailSendingStrategy.Send(language, data);
            }
            catch (Exception e)
            {
                // The failure is logged at trace level and then rethrown, so the caller still sees
                // the exception.
                _logger.LogTrace(e, "Error when sending contract email to " + client.Email +
                    " registration phone number " + client.PhoneNumber + ".");
                throw;
            }
        }

        /// <summary>
        /// Returns the nationality list from memory, loading it from the repository on a cache
        /// miss.
        /// </summary>
        private async Task<IEnumerable<Nationality>> GetCachedNationalities()
        {
            string key = NATIONALITY_KEY;
            // When CachingEnableFreeCache is set, the entry is removed first, so every call
            // reloads from the repository.
            if (General.CachingEnableFreeCache) _cache.Remove(key);
            return await _cache.GetOrCreateAsync(key, async entry =>
            {
                // Both expirations are set, so the entry is dropped at whichever comes first: the
                // absolute limit or the sliding window since the last read.
                entry.AbsoluteExpirationRelativeToNow =
                    TimeSpan.FromDays(General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(General.cachingSlidingExpirationDays));

                return await _nationalityRepository.GetAll();
            });

        }
    }
}
