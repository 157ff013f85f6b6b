using System;
using System.ComponentModel;
using System.Reflection;

namespace TorroRex.Common.Extensions
{
    public static class EnumExtensions
    {
        // The enum value's [Description], or its name when it has none.
        public static string GetDescription(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute description = field?.GetCustomAttribute<DescriptionAttribute>();
            return description?.Description ?? value.ToString();
        }
    }
}
