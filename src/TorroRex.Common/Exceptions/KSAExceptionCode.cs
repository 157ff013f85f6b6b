using System;

namespace TorroRex.Common.Exceptions
{
    public static partial class KSAExceptionCode
    {
        public static readonly Enum AdjustEventApiKeyInvalid = ApiKey.AdjustEventApiKeyInvalid;
        public static readonly Enum AdjustEventApiKeyMissing = ApiKey.AdjustEventApiKeyMissing;

        public enum ApiKey
        {
            AdjustEventApiKeyInvalid = 1,
            AdjustEventApiKeyMissing = 2
        }

        public enum General
        {
            InvalidRequest = 100,
            InvalidParameter = 101
        }

        public enum MeasureUnit
        {
            MeasureUnitNotFound = 1800
        }
    }
}
