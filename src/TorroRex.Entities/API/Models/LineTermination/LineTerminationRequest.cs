/*
 * Termination request made of a phone number, an optional reason code, a flag for whether an offer
 * was chosen, and the line type.
 */
namespace TorroRex.Entities.API.Models.LineTermination
{
    public class LineTerminationRequest
    {
        public string PhoneNumber { get; set; }
        public int? Reason { get; set; }
        public bool ChooseOffer { get; set; }
        public TorroRex.Entities.Enums.LineTerminationType LineType { get; set; }
    }
}
