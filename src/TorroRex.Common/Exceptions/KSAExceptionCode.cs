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
            InvalidInput,
            StoreTypeParametersIsNull,
            InvalidArgument,
            DataIntegrity,
            ModelNull,
            PasswordsDontMatch_10110,
            InvalidPassword_10111,
            PasswordsCannotMatch_10112,
            InvalidPassword_10102,
            AllServicesAreDown,
            CLIENT_INFO_DOESNOT_EXIST,
            EligibilityNull,
            InternalException,
            Invalid_Request,
            Semati_LoginRequestIsNull,
            UnexpectedError,
            UnexpectedErrorWithoutNotification,
            AttachmentNotFound,
            CareerVacanyInvalidCvFile,
            CareerVacanyInvalidParam,
            CareerVacanyNullParam,
            FileNotFound,
            General06,
            InvalidDiscount,
            InvalidParameters,
            MaximumFileSize,
            NoDataProvided,
            NullRequest,
            OperatorRequired,
            RequestDataNull,
            RequestNull,
            UnknownError,
            ValueRequired
        }

        public enum MeasureUnit
        {
            MeasureUnitNotFound = 1800
        }
    }
}
