/*
 * Declares the awaited contract for promo codes, grouped into regions for batches, plan discounts
 * tied to batches, code generation, code usage and pools. Every member except GetAvailablePrefixes
 * returns a Task. The types let the GenerateCodesResult from GenerateCodes be passed straight to
 * SaveGeneratedCodes, and the pool members mirror the batch and plan-discount ones.
 */
using TorroRex.Entities.API.Models.PromoCode;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IPromoCodeService
    {
        #region Batch Management
        /// <summary>
        /// The creator identity is a separate string, outside the request, so the caller supplies
        /// it.
        /// </summary>
        Task<PromoCodeBatchDTO> CreateBatch(CreateBatchRequest request, string createdBy);
        Task<PromoCodeBatchDTO> GetBatch(int batchId);
        Task<IEnumerable<PromoCodeBatchDTO>> GetAllBatches();
        Task<IEnumerable<PromoCodeBatchDTO>> GetActiveBatches();
        /// <summary>
        /// Unlike UpdatePool, which takes a request object, this member carries only a flag, so the
        /// active state is the only value a caller can pass in.
        /// </summary>
        Task UpdateBatch(int batchId, bool isActive);
        #endregion

        #region Plan Discount Management
        Task<PromoCodeBatchPlanDTO> AddPlanDiscount(AddPlanDiscountRequest request);
        Task<IEnumerable<PromoCodeBatchPlanDTO>> AddPlanDiscounts(List<AddPlanDiscountRequest> requests);
        Task<IEnumerable<PromoCodeBatchPlanDTO>> GetPlanDiscounts(int batchId);
        /// <summary>
        /// Removal and status changes take batchPlanId, not the batchId that GetPlanDiscounts
        /// takes.
        /// </summary>
        Task RemovePlanDiscount(int batchPlanId);
        Task UpdatePlanDiscountStatus(int batchPlanId, bool isActive);
        #endregion

        #region Code Generation
        Task<GenerateCodesResult> GenerateCodes(GenerateCodesRequest request);
        Task SaveGeneratedCodes(GenerateCodesResult result);
        List<string> GetAvailablePrefixes();
        #endregion

        #region Code Usage

        /// <summary>
        /// Returns object rather than a typed DTO, so callers get no compile-time shape and must
        /// cast or serialize it. CancelCode, by contrast, returns ApplyPromoCodeResultDTO.
        /// </summary>
        Task<object> ApplyCode(ApplyPromoCodeRequest request, int clientId, ServiceLanguage language);
        Task<ApplyPromoCodeResultDTO> CancelCode(string code, string phoneNumber, int clientId, ServiceLanguage language);
        Task<bool> ValidateCode(string code, PromoCodeUsageContext context);
        /// <summary>
        /// These members return a bare Task, so a caller learns only that the call completed or
        /// faulted.
        /// </summary>
        Task RedeemForOrder(string code, string msisdn, int orderId);
        Task MarkAsPaid(string code, int orderId);
        Task MarkAsActivated(string code, string msisdn);
        Task RedeemPromo(string code, string msisdn, int clientId);
        Task ApplyOffer(string code, string msisdn, string secondaryOfferingId);
        Task DeletePromo(string code, string msisdn);
        Task<AcquisitionPromoCodeLog> GetAcquisitionLogForOrder(int orderId, string promoCode);
        Task<bool> IsCodeUsed(string code);
        Task SendPromoCodeActivationSms(int orderId, string promoCode);
        #endregion

        #region Pool Management
        Task<PromoCodePoolDTO> CreatePool(CreatePoolRequest request, string createdBy);
        Task<PromoCodePoolDTO> GetPool(int poolId);
        Task<IEnumerable<PromoCodePoolDTO>> GetAllPools();
        Task<IEnumerable<PromoCodePoolDTO>> GetActivePools();
        Task UpdatePool(int poolId, UpdatePoolRequest request);
        Task<PromoCodePoolPlanDTO> AddPoolPlan(AddPoolPlanRequest request);
        Task<IEnumerable<PromoCodePoolPlanDTO>> AddPoolPlans(List<AddPoolPlanRequest> requests);
        Task<IEnumerable<PromoCodePoolPlanDTO>> GetPoolPlans(int poolId);
        Task RemovePoolPlan(int poolPlanId);
        Task UpdatePoolPlanStatus(int poolPlanId, bool isActive);
        #endregion
    }
}
