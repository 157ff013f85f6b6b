/*
 * Manages interests: it creates them with a pair of language-specific images, edits their details
 * and images, deletes them, and replaces the set of interests a client has chosen. Adding and
 * editing load attachment records by id, copy their file URLs onto the interest and link each
 * attachment back to it through InterestId. Those writes run inside a read-committed unit of work
 * that commits only after every write has finished, and that rolls back and rethrows on any
 * exception. Saving a client's selection deletes the old rows, inserts the new ones and then sets
 * a flag on the client.
 */
using TorroRex.Entities.API.Models.InterestModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;

namespace TorroRex.Services.Services
{
    public class InterestService : BaseService, IInterestService
    {
        /// <summary>
        /// Used outside transactions for lookups and deletes. Transactional writes go through the
        /// unit of work's own repositories instead.
        /// </summary>
        private readonly IInterestRepository _interestRepository;
        private readonly IClientInterestRepository _clientInterestRepository;
        private readonly IAttachmentService _attachmentService;
        private readonly IAttachmentRepository _attachmentRepository;
        private readonly IClientRepository _clientRepository;

        public InterestService(IServiceProvider services) : base(services)
        {
            _interestRepository = services.GetInterestRepository();
            _clientInterestRepository = services.GetClientInterestRepository();
            _attachmentService = services.GetAttachmentService();
            _attachmentRepository = services.GetAttachmentRepository();
            _clientRepository = services.GetClientRepository();
        }

        public async Task<InterestDetailsView> AddInterest(InterestDTO details, int addedBy)
        {
            // Both names must be non-blank. This check comes first, so the duplicate lookup never
            // runs with an empty name. Each validation failure raises its own offset from the
            // Interest base code.
            if (string.IsNullOrWhiteSpace(details.Name.English) || string.IsNullOrWhiteSpace(details.Name.Arabic))
            {
                throw new KSAException(KSAExceptionCode.Interest + 3);
            }

            // If the repository finds an interest for this English and Arabic name pair, the
            // request is rejected as a duplicate.
            Interest existingInterest = await _interestRepository.Get(details.Name.English, details.Name.Arabic);
            if (existingInterest != null)
            {
                throw new KSAException(KSAExceptionCode.Interest + 1);
            }


            // Both image ids are required. Because this check follows the duplicate check, a
            // duplicate name is reported before missing images.
            if (!details.ArabicImageId.HasValue
                || !details.EnglishImageId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.Interest + 2);
            }

            Interest interest = Interest.FromEditModel(details);

            // Both reads start before either is awaited, so they run concurrently. They use the
            // non-transactional repository because no write has happened yet.
            Task<Attachment> englishAttachmentTask = _attachmentRepository.Get(details.EnglishImageId.Value);
            Task<Attachment> arabicAttachmentTask = _attachmentRepository.Get(details.ArabicImageId.Value);

            await Task.WhenAll(englishAttachmentTask, arabicAttachmentTask);

            Attachment englishAttachment = englishAttachmentTask.Result;
            Attachment arabicAttachment = arabicAttachmentTask.Result;

            // The URLs are copied before the insert so that the stored interest row already
            // carries them.
            interest.ImageEN = englishAttachment.FileUrl;
            interest.ImageAR = arabicAttachment.FileUrl;

            using TransactionSession transactionSession = new TransactionSession(_services);
            UnitOfWork uow = transactionSession.UnitOfWork;
            // The transaction opens only after all validation and reads have passed, so a rejected
            // request never begins one.
            uow.Begin(IsolationLevel.ReadCommitted);

            try
            {
                Interest addedInterest = await uow.InterestRepository.Add(interest, addedBy);

                // The new Id exists only once Add returns, so linking the attachments has to
                // follow the insert.
                englishAttachment.InterestId = addedInterest.Id;

                arabicAttachment.InterestId = addedInterest.Id;

                Task updateEngAttachmentTask = uow.AttachmentRepository.Update(englishAttachment);
                Task updateArabicAttachmentTask = uow.AttachmentRepository.Update(arabicAttachment);

                await Task.WhenAll(updateEngAttachmentTask, updateArabicAttachmentTask);

                // Commit runs only after both attachment updates complete. A failure in the insert
                // or in either update reaches the catch, which rolls back and rethrows the
                // original exception.
                uow.Commit();

                return InterestDetailsView.FromInterest(addedInterest);
            }
            catch (Exception)
            {
                uow.Rollback();
                throw;
            }
        }

        public async Task<InterestDetailsView> EditDetails(int id, InterestDTO details, int modifiedBy)
        {
            Interest interest = await _interestRepository.Get(id);

            // Copies the DTO's fields onto the loaded entity in memory. They are persisted by the
            // Update that runs later inside the transaction.
            interest.ExtractDetails(details);

            using TransactionSession transactionSession = new TransactionSession(_services);
            UnitOfWork uow = transactionSession.UnitOfWork;
            uow.Begin(IsolationLevel.ReadCommitted);

            try
            {
                List<Task> updateTasks = new List<Task>();

                Task<Attachment> attachmentTask;

                // Each language's image is replaced only when its id is supplied; otherwise the
                // current image and URL stay. The detach runs on the same unit of work, so it
                // rolls back with everything else, and it runs concurrently with loading the new
                // attachment.
                if (details.ArabicImageId.HasValue)
                {
                    Task detachTask = _attachmentService.DetachInterestAttachments
                        (interest.Id, ServiceLanguage.Arabic, uow);

                    attachmentTask = uow.AttachmentRepository.Get(details.ArabicImageId.Value);

                    await Task.WhenAll(detachTask, attachmentTask);

                    Attachment arabicAttachment = attachmentTask.Result;
                    // The language is set explicitly so that a later per-language detach can find
                    // this attachment.
                    arabicAttachment.FileLanguage = ServiceLanguage.Arabic;
                    arabicAttachment.InterestId = interest.Id;
                    interest.ImageAR = arabicAttachment.FileUrl;
                    updateTasks.Add(uow.AttachmentRepository.Update(arabicAttachment));
                }

                // The Arabic block is fully awaited before this one starts, so the two detach
                // steps never run at the same time.
                if (details.EnglishImageId.HasValue)
                {
                    Task detachTask = _attachmentService.DetachInterestAttachments
                        (interest.Id, ServiceLanguage.English, uow);

                    attachmentTask = uow.AttachmentRepository.Get(details.EnglishImageId.Value);

                    await Task.WhenAll(detachTask, attachmentTask);

                    Attachment engAttachment = attachmentTask.Result;
                    engAttachment.FileLanguage = ServiceLanguage.English;
                    engAttachment.InterestId = interest.Id;
                    interest.ImageEN = engAttachment.FileUrl;
                    updateTasks.Add(uow.AttachmentRepository.Update(engAttachment));
                }

                // Queued last so that ImageAR and ImageEN already hold any new URLs when the
                // interest row is written.
                updateTasks.Add(uow.InterestRepository.Update(interest, modifiedBy));

                await Task.WhenAll(updateTasks);

                uow.Commit();

                return InterestDetailsView.FromInterest(interest);
            }
            catch (Exception)
            {
                uow.Rollback();
                throw;
            }
        }

        public async Task Delete(int id)
        {
            // Find is used here and its null result is checked, so an unknown id raises the
            // Interest base code plus 5 before anything is deleted.
            Interest interest = await _interestRepository.Find(id);
            if (interest == null)
            {
                throw new KSAException(KSAExceptionCode.Interest + 5);
            }

            await _interestRepository.Delete(interest);
        }

        public async Task SaveSelected(ClientInterestsRequest request, int clientId)
        {
            // Replace semantics: all existing rows for the client are removed first, so an empty
            // list clears every selection.
            await _clientInterestRepository.DeleteByClient(clientId);

            // AddMany is skipped for an empty list. For example, a request with no ids leaves zero
            // rows for the client.
            if (request.Interests.Count > 0)
            {
                await _clientInterestRepository.AddMany(request.Interests.Select(i =>
                    new ClientInterest
                    {
                        ClientId = clientId,
                        InterestId = i
                    }));
            }

            // The flag is set to true even when the list was empty, which records that the client
            // has made a choice.
            await _clientRepository.UpdateInterestsFlag(clientId, true);
        }
    }
}
