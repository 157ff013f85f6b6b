/*
 * Carries the English and Arabic names of a new FAQ tag.
 */
namespace TorroRex.Entities.API.Models.FAQTagModels
{
    public class CreateFAQTagRequest
    {
        public string NameEN { get; set; }
        public string NameAR { get; set; }
    }
}
