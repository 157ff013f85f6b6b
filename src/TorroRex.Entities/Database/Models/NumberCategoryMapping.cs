namespace TorroRex.Entities.Database.Models
{
    public class NumberCategoryMapping
    {
        public int Id { get; set; }
        public TorroRex.Entities.Enums.NumberTiers Category { get; set; }
        public bool IsActive { get; set; }
        public bool? HasDiscount { get; set; }
        public decimal AmountBeforeDiscount { get; set; }
        public decimal Price { get; set; }
    }
}
