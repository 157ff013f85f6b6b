/*
 * Prices one NumberTiers category with a price, the amount before discount, an optional old price,
 * a HasDiscount flag, English and Arabic display names and an IsActive flag.
 */
using TorroRex.Entities.Enums;
namespace TorroRex.Entities.Database.Models
{
    public class NumberCategoryMapping
    {
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public decimal AmountBeforeDiscount { get; set; }
        public decimal Price { get; set; }

        public NumberTiers Category { get; set; }

        public string DisplayNameEN { get; set; }

        public string DisplayNameAR { get; set; }

        public decimal? OldPrice { get; set; }

        public bool HasDiscount { get; set; }
    }
}
