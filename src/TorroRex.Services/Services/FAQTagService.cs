/*
 * Manages bilingual FAQ tags by validating requests, loading entities from the tag repository and
 * wrapping them in DTOs. It takes no memory cache, so every read goes to the repository. Update,
 * Delete and Get first load the tag by id, so an unknown id raises FAQTagNull before anything is
 * written or returned.
 */
using TorroRex.Common.Enums;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.FAQTagModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class FAQTagService : BaseService, IFAQTagService
    {
        private readonly IFAQTagRepository _faqTagRepository;

        public FAQTagService(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
            _faqTagRepository = serviceProvider.GetFAQTagRepository();
        }

        public async Task<FAQTagDTO> Create(CreateFAQTagRequest request)
        {
            // Only a null request is rejected. The names are passed to the repository as sent,
            // including null or empty ones.
            if (request == null) throw new KSAException(KSAExceptionCode.General.ValueRequired);
            var dbTag = new FAQTag()
            {
                NameAR = request.NameAR,
                NameEN = request.NameEN
            };
            return new FAQTagDTO(await _faqTagRepository.Add(dbTag));
        }

        public async Task<BaseListResponse<FAQTagDTO>> GetAll(FAQTagParameters parameters)
        {
            // Select is lazy, so each entity is wrapped in a FAQTagDTO only when the sequence is
            // enumerated.
            return new BaseListResponse<FAQTagDTO>((await _faqTagRepository.GetAll(parameters)).Select(t =>
            {
                return new FAQTagDTO(t);
            }));
        }

        public async Task Delete(int id)
        {
            var dbTag = await _faqTagRepository.Find(id);
            if (dbTag == null) throw new KSAException(KSAExceptionCode.FAQTag.FAQTagNull);
            await _faqTagRepository.Delete(dbTag);
        }

        public async Task Update(UpdateFAQTagRequest request)
        {
            if (request == null) throw new KSAException(KSAExceptionCode.General.ValueRequired);
            var dbTag = await _faqTagRepository.Find(request.Id);
            if (dbTag == null) throw new KSAException(KSAExceptionCode.FAQTag.FAQTagNull);
            // Null or empty names keep the stored value, so one language can be changed alone. For
            // example, NameEN "" with NameAR "X" keeps the English name and sets the Arabic name
            // to "X".
            dbTag.NameAR = String.IsNullOrEmpty(request.NameAR) ? dbTag.NameAR : request.NameAR;
            dbTag.NameEN = String.IsNullOrEmpty(request.NameEN) ? dbTag.NameEN : request.NameEN;
            await _faqTagRepository.Update(dbTag);
        }

        public async Task<FAQTagDTO> Get(int id)
        {
            var dbTag = await _faqTagRepository.Find(id);
            if (dbTag == null) throw new KSAException(KSAExceptionCode.FAQTag.FAQTagNull);
            return new FAQTagDTO(dbTag);
        }

        public async Task<TotalsBase> GetTotals(FAQTagParameters parameters)
        {
            // Totals come from the repository's generic totals method, given these parameters and
            // the "Id" argument.
            return await _faqTagRepository.GetTotals<FAQTagParameters, TotalsBase>(parameters, "Id");
        }
    }
}
