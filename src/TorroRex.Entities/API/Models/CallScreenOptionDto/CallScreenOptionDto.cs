/*
 * Describes one call screening option: its type, the offering behind it, and whether the
 * subscriber has it.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.CallScreenOptionDto
{
    public class CallScreenOptionDto
    {
        public ScreeningType Type { get; set; }
        public string OfferingId { get; set; }
        public bool IsSubscribed { get; set; }
    }
}
