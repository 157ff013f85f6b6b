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
            NotValidNationalityId = 4061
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

        public enum Upload
        {
            FileNotProvided = 4320,
            FileTypeNotSupported = 4321,
            InvalidImageRatio = 4322,
            ThumbnailCreationFailed = 4323,
            UploadFailed = 4324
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
