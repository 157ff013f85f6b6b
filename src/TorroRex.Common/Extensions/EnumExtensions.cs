/*
 * Turns an enum value into its Description text or, without one, its name; GetDescriptionDTO puts
 * that same text in both languages.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace TorroRex.Common.Extensions
{
    public static class EnumExtensions
    {
        public static string GetDescription(this Enum value)
        {
            // Values without a named member, like (PopUpStatus)5, find no field and fall back to
            // the number.
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? value.ToString();
        }

        public static DescriptionDTO GetDescriptionDTO(this Enum value)
        {
            var description = value.GetDescription();
            return new DescriptionDTO { English = description, Arabic = description };
        }
    }
}
