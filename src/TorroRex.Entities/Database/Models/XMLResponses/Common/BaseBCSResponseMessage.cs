/*
 * Empty base for response messages that declare their own result header.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.Common
{
    public class BaseBCSResponseMessage
    {

    }
}
