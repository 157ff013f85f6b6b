/*
 * Input for a new store type: English and Arabic names and an active status.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.StoreTypeModels
{
    public class CreateStoreTypeRequest
    {
        public string EnglishName { get; set; }
        public string ArabicName { get; set; }
        public ActiveStatus Status { get; set; }
    }
}
