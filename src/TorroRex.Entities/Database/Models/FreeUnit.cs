/*
 * Free-unit type with its ids, English and Arabic names, measure unit, division and unlimited
 * flags. It also has a separate optional sort order for each line category.
 */
namespace TorroRex.Entities.Database.Models
{
    public class FreeUnit
    {
        public int Id { get; set; }
        public string TypeId { get; set; }
        public string TypeName { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public int? MeasureUnitId { get; set; }
        public long Division { get; set; }
        public bool IsUnlimited { get; set; }
        public bool IsUnlimitedExpirationDate { get; set; }
        /// <summary>
        /// A null order means no order is given for that category.
        /// </summary>
        public int? PrepaidOrder { get; set; }
        public int? PostpaidOrder { get; set; }
        public int? MBBOrder { get; set; }
        public int? GuestOrder { get; set; }
    }
}
