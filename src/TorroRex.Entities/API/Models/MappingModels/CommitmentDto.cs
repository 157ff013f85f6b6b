/*
 * Maps a stored commitment to its id and a single name in the requested language.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.MappingModels
{
    public class CommitmentDto
    {
        public int Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Returns null for a null commitment. English selects NameEN, and any other language value
        /// selects NameAR.
        /// </summary>
        public static CommitmentDto setValue(Commitment commitment, ServiceLanguage language)
        {
            if (commitment == null)
            {
                return null;
            }

            return new CommitmentDto
            {
                Id = commitment.Id,
                Name = language == ServiceLanguage.English ? commitment.NameEN : commitment.NameAR
            };
        }
    }
}
