/*
 * Copies an FAQTag entity's Id and its English and Arabic names into a flat object. The empty
 * constructor leaves every field at its default.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.FAQTagModels
{
    public class FAQTagDTO
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }

        public FAQTagDTO()
        {
        }

        public FAQTagDTO(FAQTag e)
        {
            Id = e.Id;
            NameEN = e.NameEN;
            NameAR = e.NameAR;
        }
    }
}
