using System;

namespace TorroRex.Common.Exceptions
{
    public static partial class KSAExceptionCode
    {
        // A code as it is kept in text ("Group.Name"), and back.
        public static string GetKSAEnumIdentifier(Enum code)
        {
            return $"{code.GetType().Name}.{code}";
        }

        public static Enum GetKSAEnumValue(string identifier)
        {
            var parts = identifier.Split('.');
            return (Enum)Enum.Parse(typeof(KSAExceptionCode).GetNestedType(parts[0]), parts[1]);
        }
    }
}
