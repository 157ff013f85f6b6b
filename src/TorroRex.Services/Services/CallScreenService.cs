/*
 * Manages call screening for a client's line: it switches the number- and country-screening
 * features on and off as supplementary offerings, keeps a local blacklist of blocked numbers, and
 * mirrors each blacklist change to a remote call-screen endpoint. Most public methods first pass
 * the client id and line through ValidateClientLine, which strips the country code and checks that
 * the client owns the line, and then use that normalised number for every later lookup. Blacklist
 * rows are saved locally and their database Id is sent as the remote list key, so remove, activate
 * and deactivate must find the stored row before posting. Country screening maps a stored country
 * row to its offering id and then subscribes to or cancels that offering.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.CallScreenOptionDto;
using TorroRex.Entities.API.Models.CountryModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.CallScreenServices;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Request = TorroRex.Entities.API.Models.CallScreen.BlockRequest;

namespace TorroRex.Services.Services
{
    public class CallScreenService : BaseHuaweiService, ICallScreenService
    {
        /// <summary>
        /// Relative path of the remote call-screen endpoint. Every blacklist post (add, remove,
        /// activate, deactivate) goes here, and the message builder decides which operation is
        /// sent.
        /// </summary>
        private const string CALL_SCREEN_SERVICE_URL = "apiaccess/CallScreenService/CallScreenService";

        /// <summary>
        /// _callScreenRepository holds the screenable countries and their offering ids.
        /// _callScreenDetailsRepository holds the blocked numbers for each line.
        /// </summary>
        private readonly ICallScreenRepository _callScreenRepository;
        private readonly ICallScreenDetailsRepository _callScreenDetailsRepository;
        /// <summary>
        /// Used only by ValidateClientLine to confirm that the client owns the line.
        /// </summary>
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        /// <summary>
        /// Reads the line's purchased offerings and subscribes to or cancels them. Both screening
        /// features and every blocked country are offerings on the line.
        /// </summary>
        private readonly IOfferingHuaweiService _offeringHuaweiService;

        /// <summary>
        /// The base class supplies Post, the cache, the HTTP context and _config, which
        /// GetScreeningOfferId reads.
        /// </summary>
        public CallScreenService(IServiceProvider serviceProvider, IMemoryCache memoryCache, IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            _callScreenRepository = serviceProvider.GetCallScreenRepository();
            _callScreenDetailsRepository = serviceProvider.GetCallScreenDetailsRepository();
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
        }

        /// <summary>
        /// Returns one option per ScreeningType value and marks it subscribed when the line's
        /// purchased offerings contain that type's configured offering id. For example, if the line
        /// has bought only the country offer, Country shows IsSubscribed true and every other type
        /// shows false.
        /// </summary>
        public async Task<BaseListResponse<CallScreenOptionDto>> GetBlockingStatus(int? clientId, ServiceLanguage serviceLanguage, string msisdn)
        {
            msisdn = await ValidateClientLine(clientId, msisdn);
            var purchased = await _offeringHuaweiService.QueryPurchasedSupplementaryOfferings(msisdn);

            // Every non-Country type maps to the same number offer id, so those types share one
            // offering id and one subscribed flag.
            return new BaseListResponse<CallScreenOptionDto>(Enum.GetValues(typeof(ScreeningType)).Cast<ScreeningType>().Select(type => new CallScreenOptionDto
            {
                Type = type,
                OfferingId = GetScreeningOfferId(type),
                IsSubscribed = purchased.Any(o => o.OfferingId == GetScreeningOfferId(type))
            }).ToList());
        }

        /// <summary>
        /// Lists every screenable country from the local table, localised by ScreeningCountryDTO.
        /// No client or line check is done.
        /// </summary>
        public async Task<BaseListResponse<ScreeningCountryDTO>> GetCountries(ServiceLanguage serviceLanguage)
        {
            var countries = await _callScreenRepository.GetAll();
            return new BaseListResponse<ScreeningCountryDTO>(countries.Select(c => new ScreeningCountryDTO(c, serviceLanguage)).ToList());
        }

        /// <summary>
        /// Reads the blacklist only from the local database; the remote endpoint is not queried.
        /// </summary>
        public async Task<BaseListResponse<BlackListDto>> GetAllBlacklist(int? clientId, string msisdn)
        {
            msisdn = await ValidateClientLine(clientId, msisdn);
            var blacklist = await _callScreenDetailsRepository.GetByMsisdn(msisdn);
            return new BaseListResponse<BlackListDto>(blacklist.Select(b => new BlackListDto(b)).ToList());
        }

        /// <summary>
        /// Turns a screening feature on by subscribing the validated line to that type's configured
        /// offering.
        /// </summary>
        public async Task<ChangeSupplementaryOfferingResponseDTO> SubscribeScreening(int? clientId, ScreeningType screeningType, string msisdn)
        {
            msisdn = await ValidateClientLine(clientId, msisdn);
            return await SubscribeOffering(msisdn, GetScreeningOfferId(screeningType));
        }

        /// <summary>
        /// Turns a screening feature off by cancelling the same offering id that SubscribeScreening
        /// uses.
        /// </summary>
        public async Task<ChangeSupplementaryOfferingResponseDTO> UnSubscribeScreening(int? clientId, ScreeningType screeningType, string msisdn)
        {
            msisdn = await ValidateClientLine(clientId, msisdn);
            return await _offeringHuaweiService.CancelSupplementaryOffering(new CancelOffering { PhoneNumber = msisdn, OfferingId = GetScreeningOfferId(screeningType) });
        }

        /// <summary>
        /// Adds a blocked number. It requires a line and a blocked number and refuses a pair that
        /// is already stored. The row is saved before the remote call because the remote message
        /// carries the new row's Id. The line here is only stripped of its country code; it is not
        /// matched to a client.
        /// </summary>
        public async Task<ManageCallScreenRspMsg> BlockNumber(CallScreenDetailsDto callScreenDetailsDto)
        {
            if (callScreenDetailsDto?.BlackList == null || string.IsNullOrEmpty(callScreenDetailsDto.msisdn) || string.IsNullOrEmpty(callScreenDetailsDto.BlackList.BlockedNumber))
            {
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);
            }
            // Stripping the country code keeps the duplicate check and the stored row in the same
            // form that ValidateClientLine produces elsewhere.
            callScreenDetailsDto.msisdn = callScreenDetailsDto.msisdn.RemoveCountryCode();

            if (await _callScreenDetailsRepository.Get(callScreenDetailsDto.msisdn, callScreenDetailsDto.BlackList.BlockedNumber) != null)
            {
                throw new KSAException(KSAExceptionCode.CallScreen.NumberAlreadyBlocked);
            }

            var blackList = callScreenDetailsDto.BlackList;
            // BlockedDays uses a string already set on the DTO if there is one. Otherwise the day
            // values are joined as comma-separated integers, so days with values 1 and 3 give
            // "1,3". The ??= also writes that string back onto the DTO, which the message builder
            // receives next.
            var details = await _callScreenDetailsRepository.Add(new CallScreenDetails
            {
                Msisdn = callScreenDetailsDto.msisdn,
                BlockedNumber = blackList.BlockedNumber,
                CountryCode = blackList.CountryCode,
                IsBlockedPermanently = blackList.IsBlockedPermanently,
                StartTime = blackList.StartTime,
                EndTime = blackList.EndTime,
                BlockedDays = callScreenDetailsDto.BlockedDays ??= (blackList.BlockedDays == null ? null : string.Join(",", blackList.BlockedDays.Select(d => (int)d))),
                IsActive = true,
                AddedDate = DateTime.UtcNow
            });

            // If the remote add throws, the local row is deleted and the exception is rethrown, so
            // the number isn't left stored locally without a remote entry.
            try
            {
                return await Post<ManageCallScreen_Rsp, ManageCallScreenRspMsg>(CALL_SCREEN_SERVICE_URL,
                    HuaweiMessageBuilder.CallScreenMessage_AddList(callScreenDetailsDto, details.Id.ToString()));
            }
            catch (Exception)
            {
                await _callScreenDetailsRepository.Delete(details);
                throw;
            }
        }

        /// <summary>
        /// Removes a blocked number. It posts the remove keyed by the stored row's Id first and
        /// deletes the local row only after the post returns, so a failed post leaves the row in
        /// place.
        /// </summary>
        public async Task<ManageCallScreenRspMsg> UnBlockNumber(string BlockedNumber, string msisdn, int clientId)
        {
            msisdn = await ValidateClientLine(clientId, msisdn);
            var details = await GetBlockedNumber(msisdn, BlockedNumber);

            var response = await Post<ManageCallScreen_Rsp, ManageCallScreenRspMsg>(CALL_SCREEN_SERVICE_URL,
                HuaweiMessageBuilder.CallScreenMessage_RemoveList(details.Id, msisdn));
            await _callScreenDetailsRepository.Delete(details);
            return response;
        }

        /// <summary>
        /// The offering id is resolved through the country table first. An id that is not a listed
        /// country fails with CountryNotFound instead of cancelling some other offering.
        /// </summary>
        public async Task<ChangeSupplementaryOfferingResponseDTO> UnBlockCountry(int? clientId, string CountryOfferingId, string msisdn)
        {
            msisdn = await ValidateClientLine(clientId, msisdn);
            var country = await GetScreeningCountry(CountryOfferingId);
            return await _offeringHuaweiService.CancelSupplementaryOffering(new CancelOffering { PhoneNumber = msisdn, OfferingId = country.OfferingId });
        }

        /// <summary>
        /// Blocks a country by subscribing the line to that country's offering, after the same
        /// country-table check as UnBlockCountry.
        /// </summary>
        public async Task<ChangeSupplementaryOfferingResponseDTO> BlockCountry(int? clientId, string offerId, string msisdn)
        {
            msisdn = await ValidateClientLine(clientId, msisdn);
            var country = await GetScreeningCountry(offerId);
            return await SubscribeOffering(msisdn, country.OfferingId);
        }

        /// <summary>
        /// Edits a blocked number by replacing it. The existing entry is removed remotely and
        /// locally, and then BlockNumber adds it again with the new settings and a new row Id. The
        /// removal must come first, or BlockNumber would reject the number as already blocked.
        /// </summary>
        public async Task<ManageCallScreenRspMsg> ManageBlockedNumber(CallScreenDetailsDto blacklistItem)
        {
            if (blacklistItem?.BlackList == null || string.IsNullOrEmpty(blacklistItem.msisdn))
            {
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);
            }
            blacklistItem.msisdn = blacklistItem.msisdn.RemoveCountryCode();

            var details = await GetBlockedNumber(blacklistItem.msisdn, blacklistItem.BlackList.BlockedNumber);
            await Post<ManageCallScreen_Rsp, ManageCallScreenRspMsg>(CALL_SCREEN_SERVICE_URL,
                HuaweiMessageBuilder.CallScreenMessage_RemoveList(details.Id, blacklistItem.msisdn));
            await _callScreenDetailsRepository.Delete(details);

            return await BlockNumber(blacklistItem);
        }

        /// <summary>
        /// A country counts as blocked when its offering id is among the line's purchased
        /// offerings. The ids are put in a hash set so each country check is a single lookup.
        /// </summary>
        public async Task<BaseListResponse<ScreeningCountryDTO>> GetBlockedCountries(int? clientId, string msisdn, ServiceLanguage serviceLanguage)
        {
            msisdn = await ValidateClientLine(clientId, msisdn);
            var purchased = (await _offeringHuaweiService.QueryPurchasedSupplementaryOfferings(msisdn)).Select(o => o.OfferingId).ToHashSet();
            var countries = await _callScreenRepository.GetAll();

            return new BaseListResponse<ScreeningCountryDTO>(countries.Where(c => purchased.Contains(c.OfferingId))
                .Select(c => new ScreeningCountryDTO(c, serviceLanguage)).ToList());
        }

        /// <summary>
        /// A null Request gives a null line, which ValidateClientLine rejects before
        /// Request.BlockedNumber is read. IsActive is set and saved only after the remote activate
        /// returns, so a failed post leaves the flag unchanged.
        /// </summary>
        public async Task<CallScreen_ActivateRspMsg> ActivateNumber(int? clientId, Request Request)
        {
            string msisdn = await ValidateClientLine(clientId, Request?.Msisdn);
            var details = await GetBlockedNumber(msisdn, Request.BlockedNumber);

            var response = await Post<ManageCallScreen_Rsp, CallScreen_ActivateRspMsg>(CALL_SCREEN_SERVICE_URL,
                HuaweiMessageBuilder.CallScreenMessage_ActivateList(msisdn, details.Id));
            details.IsActive = true;
            await _callScreenDetailsRepository.Update(details);
            return response;
        }

        /// <summary>
        /// Mirrors ActivateNumber: the remote deactivate is posted first, and IsActive becomes
        /// false only after it returns.
        /// </summary>
        public async Task<CallScreen_DeactivateRspMsg> DeactivateNumber(int? clientId, Request Request)
        {
            string msisdn = await ValidateClientLine(clientId, Request?.Msisdn);
            var details = await GetBlockedNumber(msisdn, Request.BlockedNumber);

            var response = await Post<ManageCallScreen_Rsp, CallScreen_DeactivateRspMsg>(CALL_SCREEN_SERVICE_URL,
                HuaweiMessageBuilder.CallScreenMessage_DeactivateList(msisdn, details.Id));
            details.IsActive = false;
            await _callScreenDetailsRepository.Update(details);
            return response;
        }

        /// <summary>
        /// Requires a client id and a non-empty line, strips the country code, and checks that the
        /// client owns the stripped number. It returns that stripped form, and callers must use it
        /// for every later lookup.
        /// </summary>
        private async Task<string> ValidateClientLine(int? clientId, string msisdn)
        {
            if (!clientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientNotFound_20009);
            }
            if (string.IsNullOrEmpty(msisdn))
            {
                throw new KSAException(KSAExceptionCode.Client.MobileNumberRequired);
            }
            msisdn = msisdn.RemoveCountryCode();
            if (await _clientMsisdnRepository.Get(clientId.Value, msisdn) == null)
            {
                throw new KSAException(KSAExceptionCode.CallScreen.MsisdnDoesNotMatch);
            }
            return msisdn;
        }

        /// <summary>
        /// Returns the stored row for a line and blocked number, or throws BlockedNumberNotFound,
        /// so callers can rely on a non-null row and its Id.
        /// </summary>
        private async Task<CallScreenDetails> GetBlockedNumber(string msisdn, string blockedNumber)
        {
            return await _callScreenDetailsRepository.Get(msisdn, blockedNumber)
                ?? throw new KSAException(KSAExceptionCode.CallScreen.BlockedNumberNotFound);
        }

        /// <summary>
        /// Returns the country row for an offering id, or throws CountryNotFound.
        /// </summary>
        private async Task<CallScreen> GetScreeningCountry(string offeringId)
        {
            return await _callScreenRepository.GetByOfferingId(offeringId)
                ?? throw new KSAException(KSAExceptionCode.CallScreen.CountryNotFound);
        }

        /// <summary>
        /// Shared by feature subscription and country blocking. Both send the same request shape
        /// with CallScreenCheckEligibility set to false.
        /// </summary>
        private async Task<ChangeSupplementaryOfferingResponseDTO> SubscribeOffering(string msisdn, string offeringId)
        {
            return await _offeringHuaweiService.ChangeSupplementaryOffering(new ChangeSupplementaryOfferingRequest
            {
                PhoneNumber = msisdn,
                NewOfferId = offeringId,
                CallScreenCheckEligibility = false
            });
        }

        /// <summary>
        /// Country maps to the configured country offer id, and every other ScreeningType falls
        /// through to the number offer id.
        /// </summary>
        private string GetScreeningOfferId(ScreeningType screeningType)
        {
            return screeningType == ScreeningType.Country ? _config.Huawei.CallScreenCountryOfferId : _config.Huawei.CallScreenNumberOfferId;
        }
    }
}
