namespace TorroRex.Entities.Constants
{
    // The video API's paths; the start sets the base address from the settings (VimeoConfig:BaseUrl).
    public static class VideoAPIPaths
    {
        public static string BaseUrl { get; set; } = "http://127.0.0.1:5090/vimeo/";

        public static string All => BaseUrl + "me/videos";
    }
}
