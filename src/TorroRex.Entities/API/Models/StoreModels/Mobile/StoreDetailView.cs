/*
 * A store entity extended with the English and Arabic names of its store type.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.StoreModels.Mobile
{
    public class StoreDetailView : Store
    {
        public string StoreTypeEnglishName { get; set; }
        public string StoreTypeArabicName { get; set; }
    }
}
