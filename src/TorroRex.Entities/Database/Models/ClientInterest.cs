/*
 * Links a client to one interest by their ids.
 */
using System.Collections.Generic;
using System.Linq;
using TorroRex.Entities.API.Models.ClientModels.Mobile;

namespace TorroRex.Entities.Database.Models
{
    public class ClientInterest
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public int InterestId { get; set; }

        /// <summary>
        /// Keeps only the selected interests and makes one link for each, for the given client. A
        /// null list gives an empty list, and duplicate selected ids give duplicate links.
        /// </summary>
        public static List<ClientInterest> FromMobileClientInterests(IEnumerable<InterestMobile> interests, int clientId)
        {
            return (interests ?? Enumerable.Empty<InterestMobile>())
                .Where(i => i.IsSelected)
                .Select(i => new ClientInterest { ClientId = clientId, InterestId = i.Id })
                .ToList();
        }
    }
}
