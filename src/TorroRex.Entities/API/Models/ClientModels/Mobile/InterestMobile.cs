/*
 * One interest in the chosen language, with its image and whether the client picked it.
 */
namespace TorroRex.Entities.API.Models.ClientModels.Mobile
{
    public class InterestMobile
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public bool IsSelected { get; set; }
    }
}
