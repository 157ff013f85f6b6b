using TorroRex.Entities.API.Models.DToneModels;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IInternationalTransferService
    {
        Task<LookupResponseDTO> Lookup(LookupRequestDTO parameters);

        /// <summary>
        /// getAll Products which support DToneProvider.
        /// ProductPrice will be calculated using 30% DToneBrireroCommission.
        ///Any product not belong to any Provider will be ignored
        /// in this environment data response fully tested.
        /// </summary>
        /// <returns> ProductResponseDto </returns>
        Task<ProductResponseDto> GetAllProducts(ProductsRequest productsRequest);

        /// <summary>
        /// CreateTransaction since product support DTone by default
        /// this service will be used for DTone though Product supported
        /// by anyhow Provider
        /// </summary>
        /// <param name="request"></param>
        /// <param name="clientId"></param>
        Task<TransactionResponseDto> CreateTransaction(CreateTransactionRequest request, int clientId, ServiceLanguage language);

        /// <summary>
        /// ConfirmTansaction for processing pending transaction
        /// </summary>
        /// <param name="tansactionId"></param>
        /// <param name="clientId"></param>
        Task<ConfirmationTransactionDTO> ConfirmTansaction(long tansactionId, int clientId);
        /// <summary>
        /// Check Confirmed Tansaction Status 
        /// calling this service for incomplete transaction will throw exception transaction not found
        /// </summary>
        /// <param name="tansactionId"></param>
        Task<TransactionStatus> CheckTransactionStatus(long tansactionId);
    }
}
