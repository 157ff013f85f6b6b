/*
 * Text for one language: a LocalizationKey, display text and a markdown description.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class DingProductDescription
    {
        public string LanguageCode { get; set; }
        public string LocalizationKey { get; set; }
        public string DisplayText { get; set; }
        public string DescriptionMarkdown { get; set; }
    }
}
