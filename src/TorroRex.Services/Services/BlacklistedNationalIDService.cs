/*
 * Manages the list of blacklisted national IDs. It reads entries and maps them to DTOs, answers
 * yes/no lookups by national ID, and adds, edits, deletes and counts entries. All storage work is
 * delegated to one repository, resolved once in the constructor. Update and Delete first load the
 * row through GetById, so an unknown id stops with a NotFound error before anything is written.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.BlacklistedNationalIDModels;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Common.Exceptions;

namespace TorroRex.Services.Services
{
    public class BlacklistedNationalIDService : BaseService, IBlacklistedNationalIDService
    {
        private readonly IBlacklistedNationalIDRepository _blacklistedNationalIDRepository;

        public BlacklistedNationalIDService(IServiceProvider services) : base(services)
        {
            // The repository is taken from the service provider once and shared by every method
            // below.
            _blacklistedNationalIDRepository = services.GetBlacklistedNationalIDRepository();
        }

        public async Task<BaseListResponse<BlacklistedNationalIDDTO>> GetAll()
        {
            // Returns every stored entry with no filtering or paging, each wrapped by the DTO
            // constructor; an empty table gives an empty list.
            return new BaseListResponse<BlacklistedNationalIDDTO>((await _blacklistedNationalIDRepository.Get()).Select(x =>
            {
                return new BlacklistedNationalIDDTO(x);
            }));
        }
        public async Task<BlacklistedNationalIDDTO> Get(int id)
        {
            // This reads the row directly rather than through GetById, so an unknown id is not
            // turned into a NotFound error; the result then depends on how the DTO constructor
            // handles a null entity.
            BlacklistedNationalID blacklistedNationalID = await _blacklistedNationalIDRepository.Find(id);
            return new BlacklistedNationalIDDTO(blacklistedNationalID);
        }
        public async Task<BlacklistedNationalIDDTO> GetByNationalID(string nationalId)
        {
            // The lookup is by the national ID string, not by the row key used in Get.
            return new BlacklistedNationalIDDTO(await _blacklistedNationalIDRepository.GetByNationalId(nationalId));
        }
        public async Task<bool> IsBlackListed(string nationalId)
        {
            // Only the repository's boolean answer is passed back; no entity is loaded or mapped
            // here.
            return await _blacklistedNationalIDRepository.IsBlackListed(nationalId);
        }
        public async Task<BlacklistedNationalIDDTO> Create(CreateBlacklistedNationalIDRequest request, int? userId)
        {
            // A missing request is rejected as invalid parameters before any entity is built.
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.General.InvalidParameters);
            }

            BlacklistedNationalID blacklistedNationalID = new BlacklistedNationalID(request.NationalId);

            // The entity returned by Add replaces the local one, so the DTO is built from what the
            // repository hands back after saving.
            blacklistedNationalID = await _blacklistedNationalIDRepository.Add(blacklistedNationalID, userId);
            return new BlacklistedNationalIDDTO(blacklistedNationalID);
        }
        public async Task Update(UpdateBlacklistedNationalIDRequest request, int? userId)
        {
            // GetById throws NotFound for an unknown id, so only an existing row's NationalId is
            // ever overwritten.
            BlacklistedNationalID blacklistedNationalID = await GetById(request.Id);

            blacklistedNationalID.NationalId = request.NationalId;

            await _blacklistedNationalIDRepository.Update(blacklistedNationalID, userId);
        }
        public async Task Delete(int id)
        {
            BlacklistedNationalID blacklistedNationalID = await GetById(id);

            await _blacklistedNationalIDRepository.Delete(blacklistedNationalID);
        }
        public async Task<TotalsBase> GetBlackListedNationalIDTotals(WebParameters parameters)
        {
            // Counting is done entirely by the repository, from the caller's web parameters and
            // the "Id" argument.
            return await _blacklistedNationalIDRepository.GetTotals<WebParameters, TotalsBase>(parameters, "Id");
        }
        /// <summary>
        /// Shared by Update and Delete: it turns a missing row into a NotFound error instead of
        /// returning null.
        /// </summary>
        private async Task<BlacklistedNationalID> GetById(int id)
        {
            BlacklistedNationalID blacklistedNationalID = await _blacklistedNationalIDRepository.Find(id);

            if (blacklistedNationalID == null)
            {
                throw new KSAException(KSAExceptionCode.BlacklistedNationalID.NotFound);
            }
            return blacklistedNationalID;
        }
    }
}
