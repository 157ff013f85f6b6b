/*
 * Attachment file kinds fixed at 1 to 3, so zero names no member.
 */
namespace TorroRex.Entities.Enums
{
    public enum AttachmentFileType
    {
        Image = 1,
        Video = 2,
        WebView = 3
    }
}
