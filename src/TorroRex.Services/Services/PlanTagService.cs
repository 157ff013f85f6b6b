/*
 * Manages plan tags and their links to plan categories: it creates, updates, reads, lists, counts
 * and deletes tags. Create and Update write the tag and its category links inside one serializable
 * unit of work. After a successful commit they remove the shared cache entry. Reads of a tag's
 * categories go through GetCachedCategories, which loads every category–tag link into the memory
 * cache under a single key. GetCategoriesByTagId then filters that list for one tag, and Get,
 * GetAll, Create and Update all rely on it.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.PlanModels.Categories;
using TorroRex.Entities.API.Models.PlanModels.Tags;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class PlanTagService : BaseService, IPlanTagService
    {
        private readonly IPlanTagRepository _planTagRepository;
        private readonly IPlanCategoryTagRepository _planCategoryTagRepository;

        /// <summary>
        /// Because one cache entry holds the links of every tag, removing this key refreshes the
        /// categories of all tags at once.
        /// </summary>
        private const string PLANTAGCATEGORY_KEY = "PlanTagCategory:get-all#";
      
        public PlanTagService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _planTagRepository = serviceProvider.GetPlanTagRepository();
            _planCategoryTagRepository = serviceProvider.GetPlanCategoryTagRepository();
        }
        public async Task<PlanTagDTO> Create(CreatePlanTagRequest tag)
        {
            if (tag == null)
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);
            // A null list and an empty list mean the same thing here: no links are written, and
            // the returned DTO gets null categories rather than an empty collection.
            var hasCategories = tag.CategoryIdList != null && tag.CategoryIdList.Any();

            using TransactionSession transactionSession = new TransactionSession(_services);
            var uow = transactionSession.UnitOfWork;

            uow.Begin(IsolationLevel.Serializable);
            try
            {
                // The tag is saved first because each link row below needs dbTag.Id.
                var dbTag = await uow.PlanTagRepository.Add(new PlanTag()
                {
                    NameEN = tag.NameEN,
                    NameAR = tag.NameAR,
                    PlanType = tag.PlanType,
                    IsPackage = tag.IsPackage,
                    Sorting =tag.Sorting

                });

                if (hasCategories)
                {
                    foreach (var categoryId in tag.CategoryIdList)
                    {
                        await uow.PlanCategoryTagRepository.Add(new PlanCategoryTag
                        {
                            TagId = dbTag.Id,
                            CategoryId = categoryId
                        }); ;
                    }
                }

                uow.Commit();
                // The cache entry is removed only after the commit, so a create that rolls back
                // leaves the cached links as they were.
                _memoryCache.Remove(PLANTAGCATEGORY_KEY);

                IEnumerable<PlanCategoryTagView> categories = null;
                if (hasCategories)
                {
                    // The cache entry was just removed, so this reloads every link from the
                    // repository and the result includes the links committed above.
                    categories = await GetCategoriesByTagId(dbTag.Id);
                }


                return new PlanTagDTO(dbTag, categories);
            }
            catch (Exception)
            {
                // The changes are rolled back and the original exception is rethrown unchanged to
                // the caller.
                uow.Rollback();
                throw;
            }
        }

        public async Task Update(UpdatePlanTagRequest tag)
        {
            if (tag?.Id == 0)
                throw new KSAException(KSAExceptionCode.Plan.TagIdRequired);

            var dbTag = await _planTagRepository.Find(tag.Id);

            if (dbTag == null)
                throw new KSAException(KSAExceptionCode.Plan.TagNotFound);

            dbTag.NameEN = tag.NameEN;
            dbTag.NameAR = tag.NameAR;
            dbTag.PlanType = tag.PlanType;
            dbTag.IsPackage = tag.IsPackage;
            dbTag.Sorting = tag.Sorting;

            // The current links are read from the cache before the transaction begins, and both
            // set differences below are built from this snapshot.
            var assignedCategories = await GetCategoriesByTagId(tag.Id);

            using TransactionSession transactionSession = new TransactionSession(_services);
            var uow = transactionSession.UnitOfWork;

            uow.Begin(IsolationLevel.Serializable);
            try
            {
                await uow.PlanTagRepository.Update(dbTag);
              
                // Example: assigned {1,2,3} and requested {2,4} give removals {1,3} and additions
                // {4}, and link 2 is left untouched. A null CategoryIdList counts as empty, so
                // every current link is removed.
                var removeCategories = assignedCategories.Select(x => x.PlanCategoryId).Except(tag.CategoryIdList ?? Enumerable.Empty<int>()) ?? new List<int>();
                var addCategories = (tag.CategoryIdList ?? Enumerable.Empty<int>()).Except(assignedCategories.Select(x => x.PlanCategoryId)) ?? new List<int>();
                
                foreach (var categoryId in removeCategories)
                {
                    // Each id here came from assignedCategories, so a match is found, and its
                    // PlanCategoryTagId identifies the row to delete.
                    var assignedCategory = assignedCategories.FirstOrDefault(x => x.PlanCategoryId == categoryId);
                    await uow.PlanCategoryTagRepository.Delete(new PlanCategoryTag
                    {
                        Id = assignedCategory.PlanCategoryTagId,
                        CategoryId = categoryId,
                        TagId = tag.Id
                    });
                }

                // Except yields each id only once, so a requested id that appears twice adds only
                // one link.
                foreach (var categoryId in addCategories)
                {
                    await uow.PlanCategoryTagRepository.Add(new PlanCategoryTag
                    {
                        CategoryId = categoryId,
                        TagId = tag.Id
                    });
                }

                uow.Commit();
                _memoryCache.Remove(PLANTAGCATEGORY_KEY);
            }
            catch (Exception)
            {
                uow.Rollback();
                throw;
            }
        }
        public async Task<PlanTagDTO> Get(int id)
        {
            // An id of 0 is treated as missing and rejected before any lookup.
            if (id == 0)
                throw new KSAException(KSAExceptionCode.Plan.TagIdRequired);

            var tag = await _planTagRepository.Find(id) ?? throw new KSAException(KSAExceptionCode.Plan.TagNotFound);
            var categories =  await GetCategoriesByTagId(tag.Id);

            return new PlanTagDTO(tag, categories);
        }

        public async Task<BaseListResponse<PlanTagDTO>> GetAll(PlanTagParameters parameters)
        {
            // This replaces whatever page size the caller set on the same parameters object.
            parameters.PerPage = 1000;
            var tags = await _planTagRepository.GetAll(parameters);

            var planTags = new List<PlanTagDTO>();
            foreach (var tag in tags)
            {
                // After the first load, each tag's categories come from filtering the cached list
                // rather than from a separate repository query.
                var categories = await GetCategoriesByTagId(tag.Id);
                planTags.Add(new PlanTagDTO(tag, categories));
            }
           
            return new BaseListResponse<PlanTagDTO>(planTags);
        }

        public async Task Delete(int id)
        {
            var tag = await _planTagRepository.Find(id);

            if (tag == null)
                throw new KSAException(KSAExceptionCode.Plan.TagNotFound);

            await _planTagRepository.Delete(tag);

        }

        public async Task<TotalsBase> GetTotals(PlanTagParameters parameters)
        {
            return await _planTagRepository.GetTotals<PlanTagParameters, TotalsBase>(parameters, "Id");
        }

        public async Task<IEnumerable<PlanCategoryTagView>> GetCachedCategories()
        {
            var key = PLANTAGCATEGORY_KEY;

            // When this setting is on, the entry is dropped on every call, so every read goes to
            // the repository.
            if (_appSettings.General.CachingEnableFreeCache)
                _memoryCache.Remove(key);

            return await _memoryCache.GetOrCreateAsync(key, async entry =>
            {
                // The entry expires after the absolute period, or sooner if it goes unread for the
                // sliding period.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));

                return await _planCategoryTagRepository.GetAllPlanCategoryTag();
            });
        }

        public async Task<IEnumerable<PlanCategoryTagView>> GetCategoriesByTagId(int tagId)
        {
            var categories = await GetCachedCategories();
            // ToList returns a new list, so callers never hold the cached collection itself. A tag
            // with no links gets an empty list.
            return categories.Where(c => c.TagId == tagId).ToList();

        }
    }
}
