namespace TorroRex.Entities.API.Models.FAQModels.Mobile
{
    public class FAQView
    {
    }
}
