/*
 * One configuration entry: an enum key paired with its value stored as text.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class Settings
    {
        public int Id { get; set; }
        public SettingsType Key { get; set; }
        public string Value { get; set; }
    }
}
