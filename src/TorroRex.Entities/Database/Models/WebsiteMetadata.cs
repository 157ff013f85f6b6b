/*
 * Holds one page's titles and descriptions in English and Arabic plus its keywords, built from a
 * create request or overwritten from an update request.
 */
using TorroRex.Entities.API.Models.WebsiteMetadataModels;

namespace TorroRex.Entities.Database.Models
{
    public class WebsiteMetadata
    {
        public int Id { get; set; }
        public string Page { get; set; }
        public string TitleEN { get; set; }
        public string TitleAR { get; set; }
        public string DescriptionEN { get; set; }
        public string DescriptionAR { get; set; }
        public string Keywords { get; set; }

        /// <summary>
        /// Needed because declaring the request constructor removes the implicit parameterless one.
        /// </summary>
        public WebsiteMetadata()
        {
        }

        public WebsiteMetadata(CreateWebsiteMetadataRequest request)
        {
            Page = request.Page;
            TitleEN = request.TitleEN;
            TitleAR = request.TitleAR;
            DescriptionEN = request.DescriptionEN;
            DescriptionAR = request.DescriptionAR;
            Keywords = request.Keywords;
        }

        /// <summary>
        /// Copies every field, Page included, so a null in the request clears the stored value; Id
        /// is left untouched.
        /// </summary>
        public void UpdateFields(UpdateWebsiteMetadataRequest request)
        {
            Page = request.Page;
            TitleEN = request.TitleEN;
            TitleAR = request.TitleAR;
            DescriptionEN = request.DescriptionEN;
            DescriptionAR = request.DescriptionAR;
            Keywords = request.Keywords;
        }
    }
}
