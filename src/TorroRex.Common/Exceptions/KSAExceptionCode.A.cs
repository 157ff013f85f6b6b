using System;

namespace TorroRex.Common.Exceptions
{
    public static partial class KSAExceptionCode
    {
        public static readonly Enum GeneralStoreNameError = FlatA.GeneralStoreNameError;
        public static readonly Enum WrongImportSheetHeader = FlatA.WrongImportSheetHeader;
        public static readonly Enum Email470001 = FlatA.Email470001;
        public static readonly Enum StoreCoordinatesError = FlatA.StoreCoordinatesError;
        public static readonly Enum Client20028 = FlatA.Client20028;
        public static readonly Enum Client20023 = FlatA.Client20023;
        public static readonly Enum Client20022 = FlatA.Client20022;
        public static readonly Enum GeneralStoreCoordinatesError = FlatA.GeneralStoreCoordinatesError;
        public static readonly Enum GeneralStoreTypeIdError = FlatA.GeneralStoreTypeIdError;
        public static readonly Enum Client20009 = FlatA.Client20009;
        public static readonly Enum SecondaryLine590007 = FlatA.SecondaryLine590007;
        public static readonly Enum WrongParameters = FlatA.WrongParameters;
        public static readonly Enum BlacklistedNationalID550002 = FlatA.BlacklistedNationalID550002;
        public static readonly Enum Client20003 = FlatA.Client20003;
        public static readonly Enum WrongStoreId = FlatA.WrongStoreId;
        public static readonly Enum NullableStore = FlatA.NullableStore;
        public static readonly Enum Huawei230018 = FlatA.Huawei230018;
        public static readonly Enum Client20005 = FlatA.Client20005;
        public static readonly Enum User21005 = FlatA.User21005;
        public static readonly Enum AddStoreModelEmpty = FlatA.AddStoreModelEmpty;
        public static readonly Enum User21000 = FlatA.User21000;
        public static readonly Enum General10102 = FlatA.General10102;
        public static readonly Enum Client20002 = FlatA.Client20002;
        public enum EarlyAccessCode
        {
            NotFound,
            AlreadyRequested
        }

        public enum Upload
        {
            UploadFailed,
            FileNotProvided,
            FileTypeNotSupported,
            InvalidImageRatio,
            ThumbnailCreationFailed,
            Headers,
            EmptyField
        }

        public enum OTP
        {
            OtpRecordNotExist,
            OtpExpired,
            OtpConfirmationCodeInvalid
        }

        public enum AdminClaim
        {
            Cannot_Verify_450001
        }

        public enum AppVersion
        {
            Invalid_Value_Min_Required_Version
        }

        public enum SMS
        {
            SMS_002,
            SMS_001,
            SMS_003,
            SMS_004
        }

        public enum Store
        {
            StoreTypeNotFound
        }

        public enum User
        {
            NotFound,
            InvalidEmailFormat_21001,
            UserNotFound_21000,
            InvalidPhoneNumberFormat_21003,
            InvalidPermissionCombination_21004,
            EmailAlreadyExists_21002
        }

        public enum SecurityPIN
        {
            OperationFailed,
            NotFound,
            InvalidPIN,
            LockedOut
        }


        public enum FlatA
        {
            GeneralStoreNameError,
            WrongImportSheetHeader,
            Email470001,
            StoreCoordinatesError,
            Client20028,
            Client20023,
            Client20022,
            GeneralStoreCoordinatesError,
            GeneralStoreTypeIdError,
            Client20009,
            SecondaryLine590007,
            WrongParameters,
            BlacklistedNationalID550002,
            Client20003,
            WrongStoreId,
            NullableStore,
            Huawei230018,
            Client20005,
            User21005,
            AddStoreModelEmpty,
            User21000,
            General10102,
            Client20002
        }
    }
}
