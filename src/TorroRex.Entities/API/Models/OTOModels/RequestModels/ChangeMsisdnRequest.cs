/*
 * Asks to replace the MSISDN on the order with the given Id.
 */
namespace TorroRex.Entities.API.Models.OTOModels.RequestModels
{
    public class ChangeMsisdnRequest
    {
        public int OrderId { get; set; }
        public string NewMsisdn { get; set; }
    }
}
