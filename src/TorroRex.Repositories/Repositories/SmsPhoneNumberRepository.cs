/*
 * Tracks sent SMS messages and the parts each one is split into. Parts are registered as Scheduled
 * under the whole message's id, each part's state is later updated by its own message id, and the
 * whole message's status is stored separately on SmsPhoneNumber.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Common.Enums;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class SmsPhoneNumberRepository : BaseRepository<SmsPhoneNumber>, ISmsPhoneNumberRepository
    {
        public SmsPhoneNumberRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task SaveMessagePartIds(int wholeMessageId, List<string> messageIds)
        {
            // One parameter object is built per message id, so one SmsMessagePart row is inserted
            // for each id, all starting as Scheduled. An empty list yields no parameter sets.
            return _dataStore.Execute("INSERT INTO `SmsMessagePart` (`WholeMessageId`, `MessageId`, `Status`) VALUES (@wholeMessageId, @messageId, @status)",
                messageIds.Select(messageId => new { wholeMessageId, messageId, status = SmppMessageState.Scheduled }).ToList());
        }

        public Task UpdateMessageStatus(int id, SentSmsStatus status)
        {
            return _dataStore.Execute("UPDATE `SmsPhoneNumber` SET `Status` = @status WHERE `Id` = @id", new { id, status });
        }

        // Marks the part and answers every part of the same message.
        public async Task<IEnumerable<SmsMessagePart>> UpdateMessagePartStatus(string messageId, SmppMessageState status)
        {
            // The update runs before the read, so the returned parts already include the new state
            // and the caller can check whether every part has reached it.
            await _dataStore.Execute("UPDATE `SmsMessagePart` SET `Status` = @status WHERE `MessageId` = @messageId", new { messageId, status });
            // The subquery finds the whole message through the part just updated. An unknown
            // messageId updates nothing, and the subquery gives NULL, which matches no rows, so an
            // empty result comes back.
            return await _dataStore.Query<SmsMessagePart>("SELECT * FROM `SmsMessagePart` WHERE `WholeMessageId` = (SELECT `WholeMessageId` FROM `SmsMessagePart` WHERE `MessageId` = @messageId LIMIT 1)", new { messageId });
        }

        public async Task<bool> IsPresent(string msisdn)
        {
            // True when at least one row holds the number, so duplicates still count as present.
            return await _dataStore.ExecuteScalar<int>("SELECT COUNT(*) FROM `SmsPhoneNumber` WHERE `PhoneNumber` = @msisdn", new { msisdn }) > 0;
        }
    }
}
