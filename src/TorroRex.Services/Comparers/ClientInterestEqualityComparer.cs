/*
 * Compares client interests by their InterestId alone, ignoring every other field of the record.
 */
using System.Collections.Generic;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Services.Comparers
{
    public class ClientInterestEqualityComparer : IEqualityComparer<ClientInterest>
    {
        public bool Equals(ClientInterest x, ClientInterest y)
        {
            // Both arguments are dereferenced directly, so a null x or y throws a
            // NullReferenceException.
            return x.InterestId == y.InterestId;
        }

        public int GetHashCode(ClientInterest obj)
        {
            return base.GetHashCode();
        }
    }
}
