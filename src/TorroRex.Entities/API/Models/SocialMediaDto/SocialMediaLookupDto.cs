namespace TorroRex.Entities.API.Models.SocialMediaDto
{
    public class SocialMediaLookupDto
    {
    }
}
