/*
 * Builds a read view of a stored interest, folding its separate English and Arabic names into one
 * localized text object and keeping both image strings.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.InterestModels
{
    public class InterestDetailsView
    {
        public int Id { get; set; }
        public LocalizedTextDTO Name { get; set; }
        public string ImageEN { get; set; }
        public string ImageAR { get; set; }

        /// <summary>
        /// interest must not be null. Each image string is copied as stored, with no fallback from
        /// one language to the other.
        /// </summary>
        public static InterestDetailsView FromInterest(Interest interest)
        {
            return new InterestDetailsView
            {
                Id = interest.Id,
                Name = new LocalizedTextDTO { English = interest.NameEN, Arabic = interest.NameAR },
                ImageEN = interest.ImageEN,
                ImageAR = interest.ImageAR
            };
        }
    }
}
