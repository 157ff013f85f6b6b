/*
 * Carries the new text value for the global setting with this Id.
 */
namespace TorroRex.Entities.API.Models.GlobalSettingsModels
{
    public class UpdateGlobalSettingsRequest
    {
        public int Id { get; set; }
        public string Value { get; set; }
    }
}
