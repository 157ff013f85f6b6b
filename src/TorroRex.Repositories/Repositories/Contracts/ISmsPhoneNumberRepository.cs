/*
 * Declares SMS delivery tracking: storing the part ids of a whole message, updating the status of
 * a message or of one part, and checking whether a number is present.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Common.Enums;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface ISmsPhoneNumberRepository : IBaseRepository<SmsPhoneNumber>
    {
        Task SaveMessagePartIds(int wholeMessageId, List<string> messageIds);
        Task UpdateMessageStatus(int id, SentSmsStatus status);
        /// <summary>
        /// Returns the affected message parts, so a caller can act on them after the status change.
        /// </summary>
        Task<IEnumerable<SmsMessagePart>> UpdateMessagePartStatus(string messageId, SmppMessageState status);
        Task<bool> IsPresent(string msisdn);
    }
}
