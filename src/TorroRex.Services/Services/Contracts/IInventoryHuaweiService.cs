/*
 * Inventory calls: available-number queries by SIM type, pattern, tier and count; SIM status by
 * iccid with an optional puk; number tiers for a plan; msisdn operations; and unpicking a list of
 * msisdns.
 */
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.MappingModels;
using TorroRex.Entities.Database.Models.InventoryServices;
using TorroRex.Entities.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IInventoryHuaweiService
    {
        Task<QueryAvailableNumbersDTO> QueryAvailableNumbers(BrireroSimType simType, string pattern, NumberTiers numberLevel, int count, int clientId);

        /// <summary>
        /// Unlike QueryAvailableNumbers, the tier here is nullable, and the call returns the raw
        /// response message array instead of a DTO.
        /// </summary>
        Task<QueryAvailableNumberRspMsgAvailableNumber[]> GetAvailableNumbers(BrireroSimType simType, string pattern, NumberTiers? numberLevel, int count, int clientId);

        Task<QuerySIMStatusDTO> QuerySIMStatus(string iccid, int clientId, string puk = null);
        Task<NumberCategoryMobileResponseDTO> AvailableNumberTiers(int planId, ServiceLanguage language, int? clientId);
        Task<QueryOperateMsisdnDTO> QueryOperateMsisdn(MsisdnOperationType operationType, string msisdn, int clientId, BrireroSimType simType);
        Task<List<UnpickMsisdnDTO>> UnpickMsisdnList(List<string> msisdnList);
    }
}
