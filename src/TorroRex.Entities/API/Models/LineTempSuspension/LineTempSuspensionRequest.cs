/*
 * Suspension request made of a phone number and the line operation type to perform.
 */
namespace TorroRex.Entities.API.Models.LineTempSuspension
{
    public class LineTempSuspensionRequest
    {
        public string PhoneNumber { get; set; }
        public TorroRex.Entities.Enums.LineOperateType OperateType { get; set; }
    }
}
