/*
 * Describes one number category as shown to mobile clients: its tier, current price, discount data
 * and commitment; OldPrice is nullable, unlike AmountBeforeDiscount, so it can be left empty.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.MappingModels
{
    public class NumberCategoryMobileDto
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
        public NumberTiers Category { get; set; }
        public decimal Price { get; set; }
        public bool HasDiscount { get; set; }
        public decimal? OldPrice { get; set; }
        public bool IsDefaultTier { get; set; }
        public decimal AmountBeforeDiscount { get; set; }
        public CommitmentDto Commitment { get; set; }
    }
}
