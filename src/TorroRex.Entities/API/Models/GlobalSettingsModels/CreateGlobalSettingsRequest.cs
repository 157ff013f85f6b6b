/*
 * Carries a new global setting: its SettingsType key and its value as text.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.GlobalSettingsModels
{
    public class CreateGlobalSettingsRequest
    {
        public SettingsType Key { get; set; }
        public string Value { get; set; }
    }
}
