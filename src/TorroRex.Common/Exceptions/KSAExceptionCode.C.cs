using System;

namespace TorroRex.Common.Exceptions
{
    public static partial class KSAExceptionCode
    {
        public static readonly Enum ESimInstallationInstruction_CreationError = ESimInstallationInstruction.CreationError;
        public static readonly Enum ESimInstallationInstruction_NoInstructionFound = ESimInstallationInstruction.NoInstructionFound;
        public static readonly Enum ESimInstallationInstruction_UpdateError = ESimInstallationInstruction.UpdateError;
        public static readonly Enum General_InvalidRequest = General.InvalidRequest;

        public enum Attachment
        {
            InvalidIds = 4000,
            SFTPUploadFailed = 4001
        }

        public enum BlacklistedNationalID
        {
            NotFound = 4020
        }

        public enum CareerVacancy
        {
            CareerVacancyNoFound = 4040
        }

        public enum Client
        {
            ClientNotFound = 4060,
            NotValidNationalityId = 4061,
            Null = 4400,
            NotFound = 4401,
            ClientIsNotFound = 4403,
            ClientMsisdnNotFound = 4404,
            NationalityNull = 4405,
            InvalidMsisdn,
            Client_Not_Found,
            MSISDNNotExist,
            InActiveClient,
            NationalityNotFound,
            CLIENT_NOT_FOUND,
            ClientDoesntExist,
            UnknownClientNationality,
            InvalidEmail,
            NoClientId,
            ClientNotExist,
            ClientNationalityNotExist,
            Client_20009,
            Client_20029,
            Client_20024,
            CustomerEmailEmpty,
            Client20029,
            EmptyEmail,
            UserDoesntExist,
            ClientDoesNotExist,
            InvalidPasswordResetToken,
            PasswordResetTokenExpired,
            ClientsNationalityNotFound,
            InvalidMobilityCode,
            NationalityMistmatch,
            InvalidNationalityId,
            MobileNumberRequired,
            Unauthenticated,
            MobileNumberDoesNotMatch,
            NoMobileNumberEntered,
            InvalidPhoneNumber,
            ClientAlreadyExits,
            NullParameterException_20007,
            NoClientFound,
            NationalIdNotFound,
            ClientIdNotFound,
            EmailNotFound,
            InvalidRequest,
            NoServiceNumber,
            UserNotFound,
            InvalidMobileNumber,
            ReferralCode_Not_Found,
            NotFound_CurrentNationality_InList,
            InvalidUser,
            ClientDoesNotHaveMSISDN,
            InvalidClientId,
            SecondaryLineClientNotFound,
            ClientNotFound_20009,
            Msisdn_20006,
            InvalidUserId,
            ClientNationalityNotFound
        }

        public enum Country
        {
            CountryNotFound = 4080,
            CountryNotUpdated = 4081,
            UpdateFailed = 4082
        }

        public enum DeepLinking
        {
            UrlNullOrEmpty = 4100
        }

        public enum ESimInstallationInstruction
        {
            CreationError = 4120,
            NoInstructionFound = 4121,
            UpdateError = 4122
        }

        public enum Entertainment
        {
            NotFound = 4140,
            UpdateFailed = 4141
        }

        public enum FAQ
        {
            FAQFieldsCanNotBeEmpty = 4160,
            FAQNotFound = 4161
        }

        public enum FAQTag
        {
            FAQTagNull = 4180
        }

        public enum Mapping
        {
            DuplicateMappingCategories = 4200,
            NoMappingFound = 4201
        }

        public enum Operator
        {
            OperatorNotFound = 4220
        }

        public enum Product
        {
            LoadingError = 4240
        }

        public enum RoamingTariff
        {
            RoamingTariff01 = 4260
        }

        public enum Settings
        {
            Settings_Does_Not_Exist = 4280,
            Settings_Id_Required = 4281
        }

        public enum Tag
        {
            EmptyValue = 4300,
            TagIsNotFound = 4301,
            TagNameAlreadyExist = 4302
        }


        public enum WebsiteMetadata
        {
            WebsiteMetadataNotExist = 4340
        }

        public enum ThirdPartyError
        {
            NotFound = 4360
        }
    }
}
