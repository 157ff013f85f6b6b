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
            InvalidParameter = 101,
            AllServicesAreDown = 102,
            CLIENT_INFO_DOESNOT_EXIST = 103,
            EligibilityNull = 104,
            InternalException = 105,
            Invalid_Request = 106,
            Semati_LoginRequestIsNull = 107,
            UnexpectedError = 108,
            UnexpectedErrorWithoutNotification = 109
        }

        public enum MeasureUnit
        {
            MeasureUnitNotFound = 1800
        }
    }
}
