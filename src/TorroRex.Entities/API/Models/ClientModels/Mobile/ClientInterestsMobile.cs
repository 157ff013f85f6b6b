/*
 * Turns interest rows, each carrying a selection flag, into a list of language-specific interests
 * for mobile clients.
 */
using System.Collections.Generic;
using System.Linq;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.ClientModels.Mobile
{
    public class ClientInterestsMobile
    {
        /// <summary>
        /// Initialized empty so a default instance holds a list rather than null.
        /// </summary>
        public List<InterestMobile> Interests { get; set; } = new List<InterestMobile>();

        public static ClientInterestsMobile FromInterestList(IEnumerable<ClientInterestView> interests, ServiceLanguage language)
        {
            // Only Arabic picks NameAR and ImageAR; any other language gets the EN fields. ToList
            // runs the projection at once, so a null interests argument throws here.
            var arabic = language == ServiceLanguage.Arabic;
            return new ClientInterestsMobile
            {
                Interests = interests.Select(i => new InterestMobile
                {
                    Id = i.InterestId,
                    Name = arabic ? i.NameAR : i.NameEN,
                    Image = arabic ? i.ImageAR : i.ImageEN,
                    IsSelected = i.IsSelected
                }).ToList()
            };
        }
    }
}
