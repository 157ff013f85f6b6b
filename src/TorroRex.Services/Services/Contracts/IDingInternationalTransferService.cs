/*
 * Declares the international transfer contract: account lookup, queries for products, providers,
 * regions, vouchers and product descriptions, sending a transfer for a client, and checking a
 * transaction status by a long id. Several filters, such as countryIsos, providerCodes and
 * skuCodes, are passed as single strings.
 */
using TorroRex.Entities.API.Models.DingModels;
using TorroRex.Entities.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IDingInternationalTransferService
    {
        Task<LookupResponseDTO> Lookup(string accountNumber);
        Task<ProductResponseDto> GetAllProducts(string accountNumber, string countryIsos,string providerCodes, string benefits, ServiceLanguage language);
        Task<TransactionResponseDto> SendTransfer(CreateTransactionRequestDto request, int clientId, ServiceLanguage language);
        Task<DingTransactionStatus> CheckTransactionStatus(long tansactionId);
        Task<ProvidersRspDto> GetProviders(string providerCodes, string AccountNumber);
        Task<IEnumerable<RegionDto>> GetRegions(string countryCode);
        Task<VouchersResponseDto> GetVouchersList(string countryCode, string selectedProvider,ServiceLanguage language);
        Task<ProductDescriptionResponseDTO> GetProductDescriptions(string skuCodes, ServiceLanguage language);
    }
}
