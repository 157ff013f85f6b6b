/*
 * Manages tags: creating them with a duplicate-name check and placement at the end of the order,
 * editing details, bulk reordering, queries and deletion. AddTag reads the last position and
 * inserts inside one transaction through a TransactionSession unit of work. The other methods call
 * the tag repository resolved from the service provider directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.TagModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public class TagService : BaseService, ITagService
    {
        /// <summary>
        /// Used for the non-transactional operations, while AddTag uses the unit of work's own
        /// TagRepository inside its transaction.
        /// </summary>
        private readonly ITagRepository _tagRepository;

        public TagService(IServiceProvider services)
            : base(services)
        {
            _tagRepository = services.GetTagRepository();
        }

        #region Public Methods

        public async Task<TagDetailsView> AddTag(TagDTO details, int? addedBy)
        {
            // Both the English and Arabic names must contain non-whitespace text.
            if (string.IsNullOrWhiteSpace(details.Name.English) || string.IsNullOrWhiteSpace(details.Name.Arabic))
            {
                throw new KSAException(KSAExceptionCode.Tag.EmptyValue);
            }

            // The duplicate lookup matches on the English and Arabic pair and runs before the
            // transaction starts.
            if (await _tagRepository.Get(details.Name.English,details.Name.Arabic) != null)
            {
                throw new KSAException(KSAExceptionCode.Tag.TagNameAlreadyExist);
            }

            // The using declaration disposes the session when the method exits, after either the
            // commit or the rollback.
            using var session = new TransactionSession(_services);

            var uow = session.UnitOfWork;

            // begin transaction
            uow.Begin(System.Data.IsolationLevel.ReadCommitted);

            // Position example: with no tags, the new tag gets 0, and if the last tag has
            // OrderPosition 4, the loaded object is bumped to 5 and that value goes to
            // FromEditModel. Only the number is used, and lastTag itself is not saved here.
            try
            {
                //get the last tag
                Tag lastTag = await uow.TagRepository.GetLast();

                //check if there is tag or not
                if (lastTag == null)
                {
                    // the tag that we save is the first tag in the collectoin 
                    lastTag = new Tag
                    {
                        OrderPosition = 0
                    };
                }
                else
                {
                    //we save new tag at the end of Collection
                    lastTag.OrderPosition++;
                }

                // convert from request to database entity.
                var newTag = Tag.FromEditModel(details, lastTag.OrderPosition);

                //save new tag in database
                var addedTag = await uow.TagRepository.Add(newTag, addedBy);

                // commit transaction
                uow.Commit();

                // The view is built from the entity returned by Add.
                return TagDetailsView.FormTag(addedTag);
            }
            catch (Exception ex)
            {
                // Any failure after Begin, including the Commit itself, rolls the transaction
                // back.
                uow.Rollback();

                // Only the original message is carried over, so callers always see UnknownError
                // whatever the underlying exception type was.
                throw new KSAException(KSAExceptionCode.General.UnknownError, ex.Message);
            }
        }

        public async Task<TagDetailsView> EditDetails(int id, TagDTO details, int? modifiedBy)
        {
            var tag = await _tagRepository.Get(id);

            // ExtractDetails copies the incoming details onto the loaded entity, which is then
            // saved with the modifier's id.
            tag.ExtractDetails(details);

            await _tagRepository.Update(tag, modifiedBy);

            return TagDetailsView.FormTag(tag);
        }

        /// <summary>
        /// Every existing tag is returned and passed to UpdateMany, not just those named in the
        /// request. Tags missing from the request keep their positions, and request Ids with no tag
        /// are ignored. For example, with tag 1 at 0 and tag 2 at 1, a request {2→0} leaves both at
        /// 0, since positions are neither renumbered nor checked for uniqueness.
        /// </summary>
        public async Task<IEnumerable<TagDetailsView>> UpdateOrder(IEnumerable<TagOrderDTO> details, int? modifiedBy)
        {
            //retrive all tags exist in data base
            var existingTags = await _tagRepository.Get();

            //created list to save our result
            var updatedTags = new List<TagDetailsView>();

            //update order position prop for every tag we se in request
            existingTags.ToList().ForEach(tag =>
            {
                // If the request lists the same Id more than once, the first entry wins.
                var tagModel = details.FirstOrDefault(detail => detail.Id == tag.Id);

                if (tagModel != null)
                {
                    tag.OrderPosition = tagModel.OrderPosition;
                }

                updatedTags.Add(TagDetailsView.FormTag(tag));
            });

            await _tagRepository.UpdateMany(existingTags);

            return updatedTags;
        }

        public async Task<IEnumerable<TagGridView>> GetGridView(TagParameters parameters)
        {
            var tags = await _tagRepository.GetGridView(parameters);

            return tags;
        }

        /// <summary>
        /// Returns the database entity itself rather than a view model.
        /// </summary>
        public async Task<Tag> Get(int id)
        {
            return await _tagRepository.Get(id);
        }

        public async Task<TagTotals> GetTagTotals(TagParameters parameters)
        {
            return await _tagRepository.GetTagTotals(parameters);
        }

        public async Task Delete(int id)
        {
            //get tag from database
            var tag = await _tagRepository.Find(id);

            //check if tag exist or not
            if (tag == null)
            {
                throw new KSAException(KSAExceptionCode.Tag.TagIsNotFound);
            }

            //delete tag
            await _tagRepository.Delete(tag);
        }
        #endregion
    }
}
