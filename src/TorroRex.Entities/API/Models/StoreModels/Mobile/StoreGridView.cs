/*
 * Flat row for a store grid: both names, but only the English city, region and store type name,
 * plus a status.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.StoreModels.Mobile
{
    public class StoreGridView
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public string CityEN { get; set; }
        public string RegionEN { get; set; }
        public string StoreTypeEnglishName { get; set; }
        public ActiveStatus Status { get; set; }
    }
}
