/*
 * Flat read model of a free unit. It carries the measure unit's English and Arabic names beside
 * the nullable MeasureUnitId, so callers need no second lookup. OrderPosition is a plain int,
 * while the four per-type order fields are nullable ints.
 */
namespace TorroRex.Entities.API.Models.AccountModels
{
    public class FreeUnitView
    {
        public string TypeId { get; set; }
        public long Division { get; set; }
        public int OrderPosition { get; set; }
        public int Id { get; set; }
        public string TypeName { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public int? MeasureUnitId { get; set; }
        public string MeasureUnitNameEN { get; set; }
        public string MeasureUnitNameAR { get; set; }
        public bool IsUnlimited { get; set; }
        public bool IsUnlimitedExpirationDate { get; set; }
        public int? PrepaidOrder { get; set; }
        public int? PostpaidOrder { get; set; }
        public int? MBBOrder { get; set; }
        public int? GuestOrder { get; set; }
    }
}
