// Stand-in for the MailChimp.Net library (not served by any registry here): list members kept in memory, per list
// (audience) and e-mail address, with their merge fields and tags.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MailChimp.Net.Models;

namespace MailChimp.Net
{
    public class MemberLogic
    {
        public static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, Member>> Lists = new ConcurrentDictionary<string, ConcurrentDictionary<string, Member>>();

        // Adds the member to the list, or updates the one with the same e-mail address (keeping its status and tags).
        public Task<Member> AddOrUpdateAsync(string listId, Member member)
        {
            var list = Lists.GetOrAdd(listId, _ => new ConcurrentDictionary<string, Member>());
            var email = member.EmailAddress.ToLowerInvariant();
            var stored = list.AddOrUpdate(email,
                _ => new Member
                {
                    Id = email,
                    EmailAddress = member.EmailAddress,
                    ListId = listId,
                    Status = member.StatusIfNew,
                    MergeFields = new Dictionary<string, object>(member.MergeFields),
                    Tags = member.Tags.ToList()
                },
                (_, existing) =>
                {
                    existing.Status = member.Status;
                    foreach (var field in member.MergeFields)
                    {
                        existing.MergeFields[field.Key] = field.Value;
                    }
                    existing.Tags.AddRange(member.Tags.Where(t => existing.Tags.All(e => e.Name != t.Name)));
                    return existing;
                });
            return Task.FromResult(stored);
        }
    }
}
