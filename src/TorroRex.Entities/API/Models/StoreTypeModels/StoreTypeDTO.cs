/*
 * Copies a store type's id, both names and status into an output object through its only
 * constructor.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.StoreTypeModels
{
    public class StoreTypeDTO
    {
        public int Id { get; set; }
        public string EnglishName { get; set; }
        public string ArabicName { get; set; }
        public ActiveStatus Status { get; set; }

        /// <summary>
        /// There is no parameterless constructor. A null storeType throws NullReferenceException.
        /// </summary>
        public StoreTypeDTO(StoreType storeType)
        {
            Id = storeType.Id;
            EnglishName = storeType.EnglishName;
            ArabicName = storeType.ArabicName;
            Status = storeType.Status;
        }
    }
}
