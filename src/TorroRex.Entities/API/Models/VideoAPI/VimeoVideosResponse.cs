namespace TorroRex.Entities.API.Models.VideoAPI
{
    public class VimeoVideosResponse
    {
    }
}
