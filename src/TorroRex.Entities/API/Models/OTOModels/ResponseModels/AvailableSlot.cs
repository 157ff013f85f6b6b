/*
 * One day with the time strings offered for it.
 */
namespace TorroRex.Entities.API.Models.OTOModels.ResponseModels
{
    public class AvailableSlot
    {
        public string Day { get; set; }
        public string[] Times { get; set; }
    }
}
