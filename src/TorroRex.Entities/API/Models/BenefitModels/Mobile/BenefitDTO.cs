/*
 * Holds a compact benefit for mobile: its id, its type and its name in both languages, all copied
 * from a stored benefit, which must not be null.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.BenefitModels.Mobile
{
    public class BenefitDTO
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public BenefitType Type { get; set; }

        public BenefitDTO(Benefit benefit)
        {
            Id = benefit.Id;
            NameEN = benefit.NameEN;
            NameAR = benefit.NameAR;
            Type = benefit.Type;
        }
    }
}
