/*
 * Output copy of a website metadata row that keeps both languages, unlike WebsiteMetadataView,
 * which picks one.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.WebsiteMetadataModels
{
    public class WebsiteMetadataDTO
    {
        public int Id { get; set; }
        public string Page { get; set; }
        public string TitleEN { get; set; }
        public string TitleAR { get; set; }
        public string DescriptionEN { get; set; }
        public string DescriptionAR { get; set; }
        public string Keywords { get; set; }

        /// <summary>
        /// Leaves every field null or zero.
        /// </summary>
        public WebsiteMetadataDTO()
        {
        }

        /// <summary>
        /// Copies all seven fields one to one. A null row throws NullReferenceException.
        /// </summary>
        public WebsiteMetadataDTO(WebsiteMetadata e)
        {
            Id = e.Id;
            Page = e.Page;
            TitleEN = e.TitleEN;
            TitleAR = e.TitleAR;
            DescriptionEN = e.DescriptionEN;
            DescriptionAR = e.DescriptionAR;
            Keywords = e.Keywords;
        }
    }
}
