/*
 * Declares receivables operations on a subscriber: reading account details, adjustments, payments,
 * VAT adjustments, balance and benefit transfers, payment type lookup and net amount totals.
 */
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.XMLResponses.ArServices;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IAccountsReceivablesHuaweiService
    {
        /// <summary>
        /// Price is optional and the product type defaults to Gigagoins; MakeAdjustment consumes
        /// the details this returns.
        /// </summary>
        Task<ClientAccountDetails> GetClientAccountDetails(string phoneNumber, decimal? price = null, AdjustmentProductType productType = AdjustmentProductType.Gigagoins);

        Task<AdjustmentDTO> MakeAdjustment(ClientAccountDetails clientAccountDetails, decimal? price, AdjustmentProductType productType = AdjustmentProductType.Gigagoins);

        Task<PostpaidPaymentDTO> MakePayment(decimal priceSAR, string accountKey, PaymentPayType paymentType);

        Task<AdjustmentResultMsg> VATAdjustment(decimal amount, string phoneNumber, AdjustmentBalanceType adjustmentBalanceType = AdjustmentBalanceType.FIRST_BALANCE);

        /// <summary>
        /// Validation and transfer are separate calls: ValidateBalanceTransfer takes the transferor
        /// number, TransferBalance the client id.
        /// </summary>
        Task ValidateBalanceTransfer(string transferorMsisdn, TransferBalanceRequest request);

        Task TransferBalance(TransferBalanceRequest request, int clientId);

        Task TransferBenefit(Entities.API.Models.BenefitsSharing.ShareRequest request, ClientMsisdn transferor, SharedBenefitsConfiguration config, string offeringId, ServiceLanguage language);

        PaymentType GetPaymentType(PrimaryPlan primaryPlan);

        /// <summary>
        /// Returns three amounts as a named tuple: total net, bill and due.
        /// </summary>
        Task<(decimal TotalNetAmount, decimal BillAmount, decimal DueAmount)> QueryTotalNetAmount(string msisdn);
    }
}
