/*
 * Declares the asynchronous call-screening contract: reading blocking status, countries and
 * blacklists, subscribing to screening types, blocking and unblocking single numbers or countries,
 * and activating or deactivating numbers. Most calls take a nullable client id plus an msisdn.
 * Results come back as list wrappers, supplementary-offering change responses or per-operation
 * response messages.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.CallScreenOptionDto;
using TorroRex.Entities.API.Models.CountryModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.CallScreenServices;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;
using Request = TorroRex.Entities.API.Models.CallScreen.BlockRequest;
namespace TorroRex.Services.Services.Contracts
{
    public interface ICallScreenService
    {
        Task<BaseListResponse<CallScreenOptionDto>> GetBlockingStatus(int? clientId, ServiceLanguage serviceLanguage, string msisdn);
        Task<BaseListResponse<ScreeningCountryDTO>> GetCountries(ServiceLanguage serviceLanguage);
        Task<BaseListResponse<BlackListDto>> GetAllBlacklist(int? clientId, string msisdn);
        Task<ChangeSupplementaryOfferingResponseDTO> SubscribeScreening(int? clientId, ScreeningType screeningType, string msisdn);
        Task<ChangeSupplementaryOfferingResponseDTO> UnSubscribeScreening(int? clientId, ScreeningType screeningType, string msisdn);
        Task<ManageCallScreenRspMsg> BlockNumber(CallScreenDetailsDto callScreenDetailsDto);
        /// <summary>
        /// Unlike the other calls, this one takes a non-nullable client id, and it names the
        /// blocked number first and the caller's msisdn second.
        /// </summary>
        Task<ManageCallScreenRspMsg> UnBlockNumber(string BlockedNumber, string msisdn, int clientId);
        Task<ChangeSupplementaryOfferingResponseDTO> UnBlockCountry(int? clientId, string CountryOfferingId, string msisdn);
        Task<ChangeSupplementaryOfferingResponseDTO> BlockCountry(int? clientId, string offerId, string msisdn);
        Task<ManageCallScreenRspMsg> ManageBlockedNumber(CallScreenDetailsDto blacklistItem);
        Task<BaseListResponse<ScreeningCountryDTO>> GetBlockedCountries(int? clientId, string msisdn, ServiceLanguage serviceLanguage);
        Task<CallScreen_ActivateRspMsg> ActivateNumber(int? clientId, Request Request);
        Task<CallScreen_DeactivateRspMsg> DeactivateNumber(int? clientId, Request Request);
    }
}
