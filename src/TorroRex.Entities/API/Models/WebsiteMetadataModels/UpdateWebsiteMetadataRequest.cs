/*
 * Input for changing one page's metadata: its Id, page name, English and Arabic title and
 * description, and keywords.
 */
namespace TorroRex.Entities.API.Models.WebsiteMetadataModels
{
    public class UpdateWebsiteMetadataRequest
    {
        public int Id { get; set; }
        public string Page { get; set; }
        public string TitleEN { get; set; }
        public string TitleAR { get; set; }
        public string DescriptionEN { get; set; }
        public string DescriptionAR { get; set; }
        public string Keywords { get; set; }
    }
}
