/*
 * Single-ticket response: every list-entry field plus a contact number.
 */
namespace TorroRex.Entities.API.Models.EtisalModels.GetTTByID
{
    public class GetTTByIDResponse : TorroRex.Entities.API.Models.EtisalModels.GetAllTTByNumber.GetAllTTByNumberResponse
    {
        public string ContactNumber { get; set; }
    }
}
