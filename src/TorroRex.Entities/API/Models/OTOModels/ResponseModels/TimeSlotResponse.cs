/*
 * Adds an array of AvailableSlot entries to the shared BaseOTOResponse fields.
 */
namespace TorroRex.Entities.API.Models.OTOModels.ResponseModels
{
    public class TimeSlotResponse : BaseOTOResponse
    {
        public AvailableSlot[] AvailableSlots { get; set; }
    }
}
