/*
 * Converts a number category mapping in both directions. The constructor copies an entity into
 * this shape and renames Category to Tier, and ToEntity builds a new entity from the same nine
 * values.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.MappingModels
{
    public class NumberCategoryMappingDto
    {
        public int Id { get; set; }
        public NumberTiers Tier { get; set; }
        public string DisplayNameEN { get; set; }
        public string DisplayNameAR { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Nullable and copied as it is, whatever HasDiscount holds.
        /// </summary>
        public decimal? OldPrice { get; set; }
        public decimal AmountBeforeDiscount { get; set; }
        public bool HasDiscount { get; set; }
        public bool IsActive { get; set; }

        public NumberCategoryMappingDto()
        {
        }

        /// <summary>
        /// mapping must not be null. A field added to either type has to be added both here and in
        /// ToEntity, or the round trip silently drops it.
        /// </summary>
        public NumberCategoryMappingDto(NumberCategoryMapping mapping)
        {
            Id = mapping.Id;
            Tier = mapping.Category;
            DisplayNameEN = mapping.DisplayNameEN;
            DisplayNameAR = mapping.DisplayNameAR;
            Price = mapping.Price;
            OldPrice = mapping.OldPrice;
            AmountBeforeDiscount = mapping.AmountBeforeDiscount;
            HasDiscount = mapping.HasDiscount;
            IsActive = mapping.IsActive;
        }

        /// <summary>
        /// Always returns a new entity with no validation, so a mapping converted in and back out
        /// has equal values but is a separate object.
        /// </summary>
        public NumberCategoryMapping ToEntity()
        {
            return new NumberCategoryMapping
            {
                Id = Id,
                Category = Tier,
                DisplayNameEN = DisplayNameEN,
                DisplayNameAR = DisplayNameAR,
                Price = Price,
                OldPrice = OldPrice,
                AmountBeforeDiscount = AmountBeforeDiscount,
                HasDiscount = HasDiscount,
                IsActive = IsActive
            };
        }
    }
}
