/*
 * Names a subscriber number and the number it wants blocked.
 */
namespace TorroRex.Entities.API.Models.CallScreen
{
    public class BlockRequest
    {
        public string Msisdn { get; set; }
        public string BlockedNumber { get; set; }
    }
}
