/*
 * Single-language page metadata: the title and description are chosen by language, and the page
 * and keywords are copied as they are.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.WebsiteMetadataModels
{
    public class WebsiteMetadataView
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Page { get; set; }
        public string Keywords { get; set; }

        public WebsiteMetadataView()
        {
        }

        public WebsiteMetadataView(WebsiteMetadata e, ServiceLanguage language)
        {
            // Only Arabic selects the AR texts; any other language falls back to English. Keywords
            // have no per-language variant.
            Title = language == ServiceLanguage.Arabic ? e.TitleAR : e.TitleEN;
            Description = language == ServiceLanguage.Arabic ? e.DescriptionAR : e.DescriptionEN;
            Page = e.Page;
            Keywords = e.Keywords;
        }
    }
}
