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
            AttachmentNotFound = 102,
            CareerVacanyInvalidCvFile = 103,
            CareerVacanyInvalidParam = 104,
            CareerVacanyNullParam = 105,
            FileNotFound = 106,
            General06 = 107,
            InvalidDiscount = 108,
            InvalidParameters = 109,
            MaximumFileSize = 110,
            NoDataProvided = 111,
            NullRequest = 112,
            OperatorRequired = 113,
            RequestDataNull = 114,
            RequestNull = 115,
            UnknownError = 116,
            ValueRequired = 117
        }

        public enum MeasureUnit
        {
            MeasureUnitNotFound = 1800
        }
    }
}
