/*
 * Handles international top-up transfers through an external transfer provider. Catalogue queries
 * for accounts, products, providers, regions and descriptions go through the base class's GET
 * helpers. SendTransfer charges the client's line, posts the transfer and stores it locally. The
 * stored row's DistributorRef is used as both the charge transaction id and the provider
 * reference, and CheckTransactionStatus later uses it to fetch the provider's record. Money moves
 * in a fixed order: charge, then send, with a refund when the send throws or when a later status
 * check finds the transfer failed or cancelled. The Refunded flag stops a status check from
 * refunding twice.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.DingModels;
using TorroRex.Entities.API.Models.ITGModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.Ding;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class DingInternationalTransferService : BaseDingService, IDingInternationalTransferService
    {
        /// <summary>
        /// Relative paths on the provider's API, used with the GET helpers and Post from the base
        /// class.
        /// </summary>
        private const string LOOKUP_URI = "api/V1/GetAccountLookup";
        private const string PRODUCTS_URI = "api/V1/GetProducts";
        private const string PROVIDERS_URI = "api/V1/GetProviders";
        private const string REGIONS_URI = "api/V1/GetRegions";
        private const string DESCRIPTIONS_URI = "api/V1/GetProductDescriptions";
        private const string SEND_TRANSFER_URI = "api/V1/SendTransfer";
        private const string TRANSFER_RECORDS_URI = "api/V1/ListTransferRecords";

        /// <summary>
        /// Local store of transfers, keyed by the integer Id that CheckTransactionStatus looks up.
        /// </summary>
        private readonly IDingInternatationalTransferRepository _transferRepository;
        private readonly IClientRepository _clientRepository;
        /// <summary>
        /// Charges and refunds the client's line for a transfer's SendValue.
        /// </summary>
        private readonly IITGService _iTGService;
        private readonly ILogger<DingInternationalTransferService> _logger;

        public DingInternationalTransferService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _transferRepository = serviceProvider.GetDingInternatationalTransferRepository();
            _clientRepository = serviceProvider.GetClientRepository();
            _iTGService = serviceProvider.GetITGService();
            _logger = serviceProvider.GetRequiredService<ILogger<DingInternationalTransferService>>();
        }

        /// <summary>
        /// Rejects a blank account number before any remote call, then wraps the provider's lookup
        /// answer in a DTO.
        /// </summary>
        public async Task<LookupResponseDTO> Lookup(string accountNumber)
        {
            if (string.IsNullOrWhiteSpace(accountNumber))
                throw new KSAException(KSAExceptionCode.Ding.Invalid_Request_Exception);

            var parameters = new Dictionary<string, string> { { "accountNumber", accountNumber } };
            var lookup = await GetLookup<Dictionary<string, string>, LookupResponse>(LOOKUP_URI, parameters, new LookupResponse());
            return new LookupResponseDTO(lookup);
        }

        /// <summary>
        /// All filters are optional: Parameters drops blank values, so a null countryIsos is simply
        /// not sent. The products then get descriptions in the requested language and are sorted by
        /// minimum send value in WithDescriptions.
        /// </summary>
        public async Task<ProductResponseDto> GetAllProducts(string accountNumber, string countryIsos, string providerCodes, string benefits, ServiceLanguage language)
        {
            var parameters = Parameters(("accountNumber", accountNumber), ("countryIsos", countryIsos), ("providerCodes", providerCodes), ("benefits", benefits));
            var products = await GetDingProducts<Dictionary<string, string>, DingProducts>(PRODUCTS_URI, parameters, new DingProducts());

            return new ProductResponseDto { Products = await WithDescriptions(products.Items, language) };
        }

        /// <summary>
        /// Checks the request and client, then builds the transfer with a new DistributorRef and
        /// Submitted status. On success the provider's record, if present, fills in references,
        /// receive amounts and status before the row is saved. A null record leaves the row
        /// Submitted for CheckTransactionStatus to settle.
        /// </summary>
        public async Task<TransactionResponseDto> SendTransfer(CreateTransactionRequestDto request, int clientId, ServiceLanguage language)
        {
            if (request == null || string.IsNullOrWhiteSpace(request.SkuCode) || string.IsNullOrWhiteSpace(request.AccountNumber) || request.SendValue <= 0)
                throw new KSAException(KSAExceptionCode.Ding.Invalid_Request_Exception);

            var client = await _clientRepository.Find(clientId);
            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.NotFound);

            var transfer = new DingInternationalTransfer
            {
                ClientId = clientId,
                Msisdn = client.PhoneNumber,
                SkuCode = request.SkuCode,
                AccountNumber = request.AccountNumber,
                SendValue = request.SendValue,
                DistributorRef = await GenerateOperatorTCN(),
                Status = DingTransactionStatus.Submitted,
                CreationDate = DateTime.Now
            };

            // The charge uses the same DistributorRef as its TransactionId, so the charge, any
            // refund and the provider transfer share one reference. Charge runs outside the try:
            // if it throws, nothing is saved or sent.
            var chargeRequest = new ChargeRequest { msisdn = client.PhoneNumber, fees = request.SendValue, TransactionId = transfer.DistributorRef };
            await _iTGService.Charge(chargeRequest);

            TransactionResponse response;
            try
            {
                response = await Post<SendTransferRequest, TransactionResponse>(SEND_TRANSFER_URI, new SendTransferRequest
                {
                    SkuCode = request.SkuCode,
                    SendValue = request.SendValue,
                    AccountNumber = request.AccountNumber,
                    DistributorRef = transfer.DistributorRef,
                    ValidateOnly = false
                });
            }
            catch (Exception ex)
            {
                // If the send fails after the charge, the charge is refunded and the transfer is
                // saved as Failed with Refunded set. The exception is then rethrown, so the caller
                // still sees the error.
                _logger.LogError(ex, "Error on Ding transfer {ref}, refunding the client", transfer.DistributorRef);
                await _iTGService.Refund(chargeRequest);
                transfer.Status = DingTransactionStatus.Failed;
                transfer.Refunded = true;
                await _transferRepository.Add(transfer);
                throw;
            }

            UpdateFromRecord(transfer, response?.TransferRecord);
            await _transferRepository.Add(transfer);

            return new TransactionResponseDto(transfer);
        }

        /// <summary>
        /// Returns the stored status at once when it is settled: Complete, or Failed/Cancelled that
        /// has already been refunded. Otherwise it fetches one record for the DistributorRef and
        /// merges it into the row. For example, a Submitted transfer whose record has
        /// ProcessingState "failed" parses case-insensitively to Failed, gets SendValue refunded,
        /// and returns Failed.
        /// </summary>
        public async Task<DingTransactionStatus> CheckTransactionStatus(long tansactionId)
        {
            var transfer = await _transferRepository.Find((int)tansactionId);
            if (transfer == null)
                throw new KSAException(KSAExceptionCode.Ding.Transaction_Not_Found);

            if (transfer.Status == DingTransactionStatus.Complete || ((transfer.Status == DingTransactionStatus.Failed || transfer.Status == DingTransactionStatus.Cancelled) && transfer.Refunded))
                return transfer.Status;

            var records = await Post<ListTransferRecordsRequest, ListTransferRecordsResponse>(TRANSFER_RECORDS_URI, new ListTransferRecordsRequest { DistributorRef = transfer.DistributorRef, Take = 1 });
            var record = records?.Items?.FirstOrDefault()?.TransferRecord;
            // With no record and a status that is not Failed or Cancelled, nothing is known yet,
            // so the stored status is returned without saving. A Failed or Cancelled row that was
            // never refunded goes on to be refunded even without a record.
            if (record == null && transfer.Status != DingTransactionStatus.Failed && transfer.Status != DingTransactionStatus.Cancelled)
                return transfer.Status;

            UpdateFromRecord(transfer, record);

            if ((transfer.Status == DingTransactionStatus.Failed || transfer.Status == DingTransactionStatus.Cancelled) && !transfer.Refunded)
            {
                await _iTGService.Refund(new ChargeRequest { msisdn = transfer.Msisdn, fees = transfer.SendValue, TransactionId = transfer.DistributorRef });
                transfer.Refunded = true;
            }

            await _transferRepository.Update(transfer);
            return transfer.Status;
        }

        /// <summary>
        /// A null Items list becomes an empty list, so callers get no null Providers.
        /// </summary>
        public async Task<ProvidersRspDto> GetProviders(string providerCodes, string AccountNumber)
        {
            var parameters = Parameters(("providerCodes", providerCodes), ("accountNumber", AccountNumber));
            var providers = await GetDingProviders<Dictionary<string, string>, ProvidersRsp>(PROVIDERS_URI, parameters, new ProvidersRsp());

            return new ProvidersRspDto { Providers = providers.Items ?? new List<DingProvider>() };
        }

        /// <summary>
        /// Same as GetProviders: a missing region list becomes empty before each region is mapped
        /// to a DTO.
        /// </summary>
        public async Task<IEnumerable<RegionDto>> GetRegions(string countryCode)
        {
            var parameters = Parameters(("countryIsos", countryCode));
            var regions = await GetRegions<Dictionary<string, string>, RegionResponse>(REGIONS_URI, parameters, new RegionResponse());

            return (regions.Items ?? new List<DingRegion>()).Select(x => new RegionDto(x));
        }

        /// <summary>
        /// Requires a country code and then reuses GetAllProducts with no account or benefit
        /// filter. The vouchers are that country's products, optionally for one provider, with
        /// descriptions.
        /// </summary>
        public async Task<VouchersResponseDto> GetVouchersList(string countryCode, string selectedProvider, ServiceLanguage language)
        {
            if (string.IsNullOrWhiteSpace(countryCode))
                throw new KSAException(KSAExceptionCode.Ding.Invalid_Request_Exception);

            var products = await GetAllProducts(null, countryCode, selectedProvider, null, language);

            return new VouchersResponseDto { CountryIso = countryCode, ProviderCode = selectedProvider, Vouchers = products.Products };
        }

        /// <summary>
        /// Language maps to "ar" for Arabic and "en" for every other language. skuCodes is a
        /// comma-separated list like the one WithDescriptions builds, and a null Items list becomes
        /// empty.
        /// </summary>
        public async Task<ProductDescriptionResponseDTO> GetProductDescriptions(string skuCodes, ServiceLanguage language)
        {
            var parameters = Parameters(("languageCodes", LanguageCode(language)), ("skuCodes", skuCodes));
            var descriptions = await GetProductDescriptions<Dictionary<string, string>, ProductDescriptionsResponse>(DESCRIPTIONS_URI, parameters, new ProductDescriptionsResponse());

            return new ProductDescriptionResponseDTO { Descriptions = descriptions.Items ?? new List<DingProductDescription>() };
        }

        /// <summary>
        /// Null or empty input returns an empty list without a remote call. Otherwise descriptions
        /// for all products are fetched in one call by joining SKU codes (for example "A,B"). Each
        /// product is paired with the first description whose LocalizationKey matches, or null, and
        /// the result is sorted ascending by MinimumSendValue.
        /// </summary>
        private async Task<List<DingProductDto>> WithDescriptions(List<DingProduct> products, ServiceLanguage language)
        {
            if (products == null || products.Count == 0)
                return new List<DingProductDto>();

            var descriptions = await GetProductDescriptions(string.Join(",", products.Select(x => x.SkuCode)), language);

            return products
                .Select(x => new DingProductDto(x, descriptions.Descriptions.FirstOrDefault(d => d.LocalizationKey == x.LocalizationKey)))
                .OrderBy(x => x.MinimumSendValue)
                .ToList();
        }

        /// <summary>
        /// Merges a provider record without losing known values: each field keeps its old value
        /// when the record's part is null. Status changes only when ProcessingState parses
        /// case-insensitively to a status value, so an unrecognised state leaves it as is. A null
        /// record changes nothing.
        /// </summary>
        private static void UpdateFromRecord(DingInternationalTransfer transfer, TransferRecord record)
        {
            if (record == null)
                return;

            transfer.TransferRef = record.TransferId?.TransferRef ?? transfer.TransferRef;
            transfer.ReceiveValue = record.Price?.ReceiveValue ?? transfer.ReceiveValue;
            transfer.ReceiveCurrencyIso = record.Price?.ReceiveCurrencyIso ?? transfer.ReceiveCurrencyIso;
            if (Enum.TryParse<DingTransactionStatus>(record.ProcessingState, true, out var status))
                transfer.Status = status;
        }

        private static string LanguageCode(ServiceLanguage language)
        {
            return language == ServiceLanguage.Arabic ? "ar" : "en";
        }

        /// <summary>
        /// Builds query parameters and drops blank values, so ("a","1") and ("b",null) give only
        /// a=1. Two non-blank entries with the same key would make ToDictionary throw.
        /// </summary>
        private static Dictionary<string, string> Parameters(params (string Key, string Value)[] values)
        {
            return values.Where(x => !string.IsNullOrWhiteSpace(x.Value)).ToDictionary(x => x.Key, x => x.Value);
        }
    }
}
