using System;
using System.ComponentModel;
using System.Reflection;

namespace TorroRex.Entities.Enums
{
    public static class EnumHelper
    {
        // The enum member whose [Description] (or name) matches the text, ignoring case; null when none does.
        public static T? GetEnumValueFromDescription<T>(string description) where T : struct, Enum
        {
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var text = field.GetCustomAttribute<DescriptionAttribute>()?.Description ?? field.Name;
                if (string.Equals(text, description, StringComparison.OrdinalIgnoreCase))
                {
                    return (T)field.GetValue(null);
                }
            }
            return null;
        }
    }
}
