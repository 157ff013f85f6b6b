/*
 * Base that gives response messages the common RspHeader with its return code.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.Common
{
    public class BaseResponseMessage
    {
        public RspHeader RspHeader { get; set; }
    }
}
