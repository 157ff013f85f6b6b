/*
 * Request for listing tickets, carrying only the mobile number.
 */
namespace TorroRex.Entities.API.Models.EtisalModels.GetAllTTByNumber
{
    public class GetAllTTByNumberRequest
    {
        public string MobileNumber { get; set; }
    }
}
