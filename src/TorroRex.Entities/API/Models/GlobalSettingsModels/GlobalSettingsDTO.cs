/*
 * Copies a Settings entity's Id, key and text value into a flat object. The empty constructor
 * leaves them at their defaults, with Value null.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.GlobalSettingsModels
{
    public class GlobalSettingsDTO
    {
        public int Id { get; set; }
        public SettingsType Key { get; set; }
        public string Value { get; set; }

        public GlobalSettingsDTO()
        {
        }

        public GlobalSettingsDTO(Settings e)
        {
            Id = e.Id;
            Key = e.Key;
            Value = e.Value;
        }
    }
}
