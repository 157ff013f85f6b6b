/*
 * Interest input made of a localized name and optional English and Arabic image ids.
 */
using TorroRex.Entities.API.Models.Base;

namespace TorroRex.Entities.API.Models.InterestModels
{
    public class InterestDTO
    {
        public LocalizedTextDTO Name { get; set; }
        public int? EnglishImageId { get; set; }
        public int? ArabicImageId { get; set; }
    }
}
