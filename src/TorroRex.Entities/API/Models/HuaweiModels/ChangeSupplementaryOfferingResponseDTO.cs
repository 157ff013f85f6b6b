/*
 * Holds the order Id returned for a supplementary offering change.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class ChangeSupplementaryOfferingResponseDTO
    {
        public string OrderId { get; set; }
    }
}
