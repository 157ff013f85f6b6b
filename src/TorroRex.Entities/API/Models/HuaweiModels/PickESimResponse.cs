/*
 * Extends the common base response message with one pick-eSIM body object.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class PickESimResponse : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public PickESimResponseBody PickESimResponseBody { get; set; }
    }
}
