/*
 * Declares billing queries: bill history and its file, bill details, CDR records, due balance and
 * SIM usage filtered for a client.
 */
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.SimUsageModels;
using TorroRex.Entities.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IBillingHuaweiService
    {
        Task<BillHistoryResponseDTO> QueryBillHistory(QueryInvoiceRequest request);

        Task<BillDetailsResponseDTO> QueryBillDetails(QueryCDRRequest request, ServiceLanguage language);

        /// <summary>
        /// Takes the client id and a nullable primary client id along with the filter.
        /// </summary>
        Task<SimUsageResponse> GetSimUsage(
            SimUsageFilterRequest request,
            int clientId,
            int? primaryClientId);

        Task<DueBalanceDTO> QueryDueBalance(UnbilledAmountRequest request);

        Task<BillFileResponse> QueryBillHistoryFile(BillFileRequest request);

        Task<List<QueryCDRResponseDTO>> QueryCDR(SimUsageFilterRequest request);
    }
}
