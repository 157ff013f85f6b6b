/*
 * Declares handling a benefit's attachments when it is added and when it is updated, each taking
 * the attachment models, the benefit id, a language and an optional unit of work.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.AttachmentModels;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Services.Services.Contracts
{
    public interface IBenefitAttachmentService
    {
        /// <summary>
        /// Both methods share one signature; only the name tells add from update.
        /// </summary>
        Task HandleAttachmentsOnUpdate(IEnumerable<AttachmentModel> attachments,
                                       int benefitId,
                                       ServiceLanguage language,
                                       IUnitOfWork uow = null);

        Task HandleAttachmentsOnAdd(IEnumerable<AttachmentModel> attachments,
                                    int benefitId,
                                    ServiceLanguage language,
                                    IUnitOfWork uow = null);
    }
}
