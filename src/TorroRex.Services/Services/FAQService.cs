/*
 * Manages bilingual FAQ entries. Admin create, update, delete and lookups go straight to the FAQ
 * repository, while the mobile listing reads active entries through one shared memory-cache entry.
 * Each write removes that entry after its repository call finishes, so the next mobile request
 * reloads from the repository. The cached list holds no language; the requested language is
 * applied only when entries are projected to their mobile shape, so one cache entry serves every
 * language.
 */
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Enums;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.FAQModels;
using TorroRex.Entities.API.Models.FAQModels.Mobile;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class FAQService : BaseService, IFAQService
    {
        private readonly IFAQRepository _faqRepository;
        /// <summary>
        /// Single cache key for the active-FAQ list. Create, Update and Delete remove it, and the
        /// mobile GetAll fills it.
        /// </summary>
        private const string FAQ_KEY = "FAQ:faq-all";
        public FAQService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _faqRepository = serviceProvider.GetFAQRepository();
        }

        public async Task<FAQDTO> Create(CreateFAQRequest faq)
        {
            if (faq == null) throw new KSAException(KSAExceptionCode.General.ValueRequired);
            // Only null is rejected here, so an empty string passes this check.
            if (faq.AnswerAR == null || faq.AnswerEN == null || faq.QuestionAR == null || faq.QuestionEN == null)
                throw new KSAException(KSAExceptionCode.FAQ.FAQFieldsCanNotBeEmpty);

            var dbFAQ = await _faqRepository.Add(new FAQ()
            {
                QuestionEN = faq.QuestionEN,
                QuestionAR = faq.QuestionAR,
                AnswerEN = faq.AnswerEN,
                AnswerAR = faq.AnswerAR,
                FAQTagId = faq.FAQTagId,
                Status = faq.Status,
                TopXIndicator = faq.TopXIndicator,
            });
            // Eviction runs only after Add returns, so a failed insert leaves the cache as it was.
            // Any exception from the removal is swallowed so that it cannot fail a write that has
            // already completed.
            try { _cache.Remove(FAQ_KEY); } catch { }
            return new FAQDTO(dbFAQ);
        }

        public async Task Update(UpdateFAQRequest faq)
        {
            if (faq == null) throw new KSAException(KSAExceptionCode.General.ValueRequired);
            // This is the same null guard as Create, so all four texts must be sent even for a
            // partial change.
            if (faq.AnswerAR == null || faq.AnswerEN == null || faq.QuestionAR == null || faq.QuestionEN == null)
                throw new KSAException(KSAExceptionCode.FAQ.FAQFieldsCanNotBeEmpty);

            var dbFAQ = await _faqRepository.Find(faq.Id);
            if (dbFAQ == null) throw new KSAException(KSAExceptionCode.FAQ.FAQNotFound);

            // Empty strings keep the stored text: QuestionEN "" leaves the old English question in
            // place.
            dbFAQ.QuestionEN = String.IsNullOrEmpty(faq.QuestionEN) ? dbFAQ.QuestionEN : faq.QuestionEN;
            dbFAQ.QuestionAR = String.IsNullOrEmpty(faq.QuestionAR) ? dbFAQ.QuestionAR : faq.QuestionAR;
            dbFAQ.AnswerEN = String.IsNullOrEmpty(faq.AnswerEN) ? dbFAQ.AnswerEN : faq.AnswerEN;
            dbFAQ.AnswerAR = String.IsNullOrEmpty(faq.AnswerAR) ? dbFAQ.AnswerAR : faq.AnswerAR;
            // Tag, top-X flag and status are always overwritten from the request, without the
            // empty checks used for the texts.
            dbFAQ.FAQTagId = faq.FAQTagId;
            dbFAQ.TopXIndicator = faq.TopXIndicator;
            dbFAQ.Status = faq.Status;

            await _faqRepository.Update(dbFAQ);
            try { _cache.Remove(FAQ_KEY); } catch { }
        }

        public async Task Delete(int id)
        {
            var dbFAQ = await _faqRepository.Find(id);
            if (dbFAQ == null) throw new KSAException(KSAExceptionCode.FAQ.FAQNotFound);
            await _faqRepository.Delete(dbFAQ);
            try { _cache.Remove(FAQ_KEY); } catch { }
        }
        public async Task<FAQDTO> Get(int id)
        {
            var dbFAQ = await _faqRepository.Find(id);
            if (dbFAQ == null) throw new KSAException(KSAExceptionCode.FAQ.FAQNotFound);
            return new FAQDTO(dbFAQ);
        }

        public async Task<BaseListResponse<FAQView>> GetAll(FAQViewParameters parameters)
        {
            return new BaseListResponse<FAQView>(await _faqRepository.GetAll(parameters));
        }

        public async Task<BaseListResponse<FAQMobile>> GetAll(ServiceLanguage language)
        {
            var key = FAQ_KEY;
            // On a miss, the factory loads the active FAQs once and stores them. Later calls
            // within the expiry window reuse that list for any language.
            var FAQs = await _cache.GetOrCreateAsync(key, async entry =>
            {
                // Both lifetimes are configured in days. The entry drops after sitting idle past
                // the sliding period, or in any case once the absolute period from creation ends.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));
                return await _faqRepository.GetAllActive();
            });

            // A null list yields an empty response instead of failing in Select.
            if (FAQs == null) return new BaseListResponse<FAQMobile>();

            return new BaseListResponse<FAQMobile>(FAQs.Select(f => new FAQMobile(f, language)));
        }

        public async Task<TotalsBase> GetTotals(FAQViewParameters parameters)
        {
            return await _faqRepository.GetTotals(parameters);
        }
    }
}
