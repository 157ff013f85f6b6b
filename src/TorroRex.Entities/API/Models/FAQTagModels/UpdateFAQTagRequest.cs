/*
 * Carries new English and Arabic names for the FAQ tag with this Id.
 */
namespace TorroRex.Entities.API.Models.FAQTagModels
{
    public class UpdateFAQTagRequest
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
    }
}
