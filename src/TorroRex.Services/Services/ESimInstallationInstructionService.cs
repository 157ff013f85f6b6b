/*
 * Manages eSIM installation instructions, one per device type, stored through a repository. It
 * supports create, update, delete and lookup, plus a read by device type that is held in the
 * in-memory cache. Writes go straight to the repository. GetByDeviceType fills a cache entry keyed
 * by device type on first read, and Delete evicts that entry. Expected failures are raised as
 * KSAException codes. Unexpected errors during create and update are logged and rethrown as a
 * generic creation or update code.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.ESimInstallationInstructionModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
namespace TorroRex.Services.Services
{
    public class ESimInstallationInstructionService : BaseService, IESimInstallationInstructionService
    {
        private readonly IESimInstallationInstructionRepository _eSimInstructionRepository;
        private readonly ILogger<ESimInstallationInstructionService> _logger;
        /// <summary>
        /// Prefix of the cache key. The device type's enum name is appended, so each device type
        /// gets its own entry and Delete can rebuild the same key.
        /// </summary>
        private const string ESIM_INSTRUCTION_KEY = "ESimInstruction:eSim-instruction-by-device-type#";
        public ESimInstallationInstructionService(IServiceProvider services, IMemoryCache memoryCache) : base(services, memoryCache)
        {
            _eSimInstructionRepository = services.GetESimInstallationInstructionRepository();
            _logger = services.GetRequiredService<ILogger<ESimInstallationInstructionService>>();
        }
        public async Task<ESimInstallationInstructionResponse> Create(CreateESimInstallationInstructionRequestDTO request, int? userId)
        {
            // A null request is rejected before the try block, so it surfaces as an
            // invalid-request code rather than being wrapped as a creation error.
            if (request == null) throw new KSAException(KSAExceptionCode.General_InvalidRequest);
            try
            {
                var eSimInstuctionToCreate = new ESimInstallationInstruction(request, userId);
                var result = await _eSimInstructionRepository.Add(eSimInstuctionToCreate);
                return new ESimInstallationInstructionResponse(result);
            }
            catch (Exception ex)
            {
                // The original exception is logged here because the code thrown next carries none
                // of its detail. Any failure in building or saving the entity ends in the same
                // creation-error code.
                _logger.LogError(ex, "There was an unexpected error while updating the eSIM installtion instruction.");
                //error creating eSIM installtion instruction
                throw new KSAException(KSAExceptionCode.ESimInstallationInstruction_CreationError);
            }

        }
        public async Task<ESimInstallationInstructionResponse> Update(UpdateESimInstallationInstructionRequestDTO request, int? userId)
        {
            if (request == null) throw new KSAException(KSAExceptionCode.General_InvalidRequest);
            // The lookup happens outside the try block, so a missing id gives NoInstructionFound
            // instead of being turned into UpdateError.
            var existingInstruction = await _eSimInstructionRepository.Find(request.Id);
            if (existingInstruction == null)
            {
                //No eSIM installtion instruction found
                throw new KSAException(KSAExceptionCode.ESimInstallationInstruction_NoInstructionFound);
            }

            try
            {
                // All three content fields are overwritten from the request, so a null text in the
                // request replaces the stored text.
                existingInstruction.TextEN = request.TextEN;
                existingInstruction.TextAR = request.TextAR;
                existingInstruction.DeviceType = request.DeviceType;
                // The modification stamp uses UTC time and the calling user's id, which may be
                // null.
                existingInstruction.ModifiedDate = DateTime.UtcNow;
                existingInstruction.ModifiedBy = userId;

                await _eSimInstructionRepository.Update(existingInstruction);
                // The response is built from the entity that was just modified, not re-read from
                // the repository.
                return new ESimInstallationInstructionResponse(existingInstruction);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "There was an unexpected error while updating the eSIM installtion instruction.");
                //error updating eSIM installtion instruction
                throw new KSAException(KSAExceptionCode.ESimInstallationInstruction_UpdateError);
            }

        }
        public async Task<BaseListResponse<ESimInstallationInstructionResponse>> GetAll()
        {
            var eSimInstructions = await _eSimInstructionRepository.GetAll();
            return new BaseListResponse<ESimInstallationInstructionResponse>(eSimInstructions.Select(x => new ESimInstallationInstructionResponse(x)));
        }
        public async Task<ESimInstallationInstructionResponse> GetById(int id)
        {
            var eSimInstruction = await _eSimInstructionRepository.Find(id);
            return new ESimInstallationInstructionResponse(eSimInstruction);
        }

        public async Task<ESimInstallationInstructionPageResponse> GetByDeviceType(DeviceType deviceType, ServiceLanguage language)
        {
            // For example, a device type maps to the prefix followed by that enum member's name.
            var cacheKey = ESIM_INSTRUCTION_KEY + deviceType.ToString();

            var instructions = await _cache.GetOrCreateAsync(cacheKey, async entry =>
            {
                // The entry expires at whichever comes first: the absolute lifetime from config,
                // or the sliding window passing without a read, both counted in days. The factory
                // runs only on a cache miss, so the repository is queried once per device type per
                // cache lifetime.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));
                return await _eSimInstructionRepository.GetByDeviceType(deviceType);
            });
            // A device type with no stored instruction gives NoInstructionFound.
            if (instructions == null)
            {
                throw new KSAException(KSAExceptionCode.ESimInstallationInstruction_NoInstructionFound);
            }

            // Only one language's text is returned: English selects TextEN, and every other
            // language value gets TextAR.
            return new ESimInstallationInstructionPageResponse
            {
                InstallationInstructions = language == ServiceLanguage.English ? instructions.TextEN : instructions.TextAR
            };
        }
        public async Task Delete(int id)
        {
            var eSimInstuctionToDelete = await _eSimInstructionRepository.Find(id);
            if (eSimInstuctionToDelete == null)
            {
                throw new KSAException(KSAExceptionCode.ESimInstallationInstruction_NoInstructionFound);
            }

            await _eSimInstructionRepository.Delete(eSimInstuctionToDelete);
            // Evicts the cached entry for the deleted instruction's device type, so the next
            // GetByDeviceType reloads from the repository. It runs after the delete, so a failed
            // delete leaves the cache untouched.
            _cache.Remove(ESIM_INSTRUCTION_KEY + eSimInstuctionToDelete.DeviceType.ToString());
        }
    }
}
