using System;
using System.Linq;

namespace TorroRex.Common.Exceptions
{
    public static partial class KSAExceptionCode
    {
        public static readonly Enum DTone360001 = DToneFlat.DTone360001;
        public static readonly Enum DTone360003 = DToneFlat.DTone360003;
        public static readonly Enum General10716 = GeneralFlat.General10716;
        public static readonly Enum General99999 = GeneralFlat.General99999;
        public static readonly Enum ITG230002 = ITG.ITG230002;
        public static readonly Enum ITG230003 = ITG.ITG230003;
        public static readonly Enum ITG230014 = ITG.ITG230014;
        public static readonly Enum ITG230401 = ITG.ITG230401;
        public static readonly Enum Semati360002 = SematiFlat.Semati360002;
        public static readonly Enum Semati360003 = SematiFlat.Semati360003;
        public static readonly Enum WBK950001 = WBK.WBK950001;
        public static readonly Enum WBK950002 = WBK.WBK950002;
        public static readonly Enum WBK950003 = WBK.WBK950003;
        public static readonly Enum WBK950004 = WBK.WBK950004;

        // "Semati.NotEligible" for KSAExceptionCode.Semati.NotEligible, and back.
        public static string GetKSAEnumIdentifier(Enum code)
        {
            return $"{code.GetType().Name}.{code}";
        }

        public static Enum GetKSAEnumValue(string identifier)
        {
            var parts = identifier.Split('.');
            var type = typeof(KSAExceptionCode).GetNestedTypes().First(t => t.IsEnum && t.Name == parts[0]);
            return (Enum)Enum.Parse(type, parts[1]);
        }

        public enum DToneFlat
        {
            DTone360001 = 360001,
            DTone360003 = 360003
        }

        public enum GeneralFlat
        {
            General10716 = 10716,
            General99999 = 99999
        }

        public enum SematiFlat
        {
            Semati360002 = 360002,
            Semati360003 = 360003
        }

        public enum ITG
        {
            ITG230002 = 230002,
            ITG230003 = 230003,
            ITG230014 = 230014,
            ITG230401 = 230401
        }

        public enum WBK
        {
            WBK950001 = 950001,
            WBK950002 = 950002,
            WBK950003 = 950003,
            WBK950004 = 950004
        }

        public enum Absher
        {
            INVALID_TRANSACTIONID = 4100
        }

        public enum Activation
        {
            SimNumberAssignedErrorCode = 4200,
            AssignNumberErrorCode = 4201,
            ServiceFeesDeductionErrorCode = 4202,
            OrderStatusUpdateErrorCode = 4203
        }

        public enum ActivationProcess
        {
            RequestRejected = 4300
        }


        public enum Huawei
        {
            ActivationProcessFailed = 4500,
            SimActivationFailed = 4501
        }

        public enum Order
        {
            INVALID_ORDER_ID = 4600
        }

        public enum PrireNo
        {
            InvalidRequestBodyWithNotFound = 4700
        }

        public enum Ding
        {
            Invalid_Uri_Exception = 4800,
            Invalid_Request_Exception = 4801,
            Connection_Exception = 4802,
            Insufficient_Balance = 4803,
            Out_OF_Range_Amount = 4804,
            Operator_Error = 4805,
            Unknown_Error = 4806,
            Transaction_Not_Found = 4807
        }

        public enum DTone
        {
            UriIsEmpty = 4900,
            BodyIsEmpty = 4901,
            InternalServerError = 4902,
            Unauthorized = 4903,
            InvalidMobileNumber = 4904,
            ProductNotAvailable = 4905,
            InvalidCreditParty = 4906,
            TransactionNotFound = 4907,
            RepeatedExternalID = 4908,
            TransactionAlreadyConfirmed = 4909,
            OperatorNotFound = 4910,
            BaseDToneService = 4911,
            LookUpMobileNumberNotFound = 4912,
            InsufficientSenderBalance = 4913,
            DToneTransactionNotFound = 4914,
            DToneTransactionAlreadyConfirmed = 4915
        }

        public enum Semati
        {
            Uri = 5000,
            Body = 5001,
            Gateway = 5002,
            General = 5003,
            Rejection = 5004,
            Failed = 5005,
            MaintenanceMode = 5006,
            NotEligible = 5007,
            NationalityDisabled = 5008,
            InvalidNationality = 5009,
            EligibilityFailed = 5010,
            NoHit_HatikvaError_360007 = 5011,
            APIErrorResponse_360004 = 5012,
            UnableToFinishTheActivitity_360031 = 5013,
            InvalidNationalId = 5014,
            InvalidMobileNumber = 5015,
            MobileVerificationSematiError_1201 = 5016,
            InvalidRequestFormat = 5017,
            APIKeyIsWrong = 5018,
            NationalityIsInvalidForCompany_360022 = 5019,
            InvalidIdType = 5020,
            InvalidOperatorTCN = 5021,
            PersonIsNotFound = 5022,
            ServiceIsNotAvailable = 5023,
            ServiceIsNotAvailable_360029 = 5024,
            SemattiIndividualrNotFoundException = 5025,
            Semati_Nationality_Is_Not_Supported = 5026,
            Semati_CanTransferNumberModelIsEmpty = 5027,
            Semati_UnPickedNumber_Error = 5028
        }

        public enum SematiActivationProcess
        {
            TRANSACTION_HAS_EXPIRED = 5100,
            AUTHORIZATION_FAILURE = 5101,
            INCORRECT_URL = 5102,
            DATA_IS_NOT_AVAILABLE = 5103,
            REQUEST_MODEL_IS_INVALID = 5104,
            TRANSACTION_ID_NOT_CORRECT = 5105,
            TOO_MANY_HTTP_REQUESTS = 5106,
            THERE_IS_AN_ACTIVE_TRANSACTION = 5107,
            HTTP_TIMEOUT = 5108,
            DEFAULTET_ERROR = 5109,
            NOT_FOUND = 5110,
            DMETHOD_NOT_ALLOWED = 5111,
            BIND_EXCEPTION = 5112,
            METHOD_ARGUMENT_NOT_VALID = 5113,
            MISSING_SERVLET_REQUEST_PART = 5114,
            METHOD_ARGUMENT_TYPE_MISMATCH = 5115,
            TYPE_MISMATCH = 5116,
            CONSTRAINT_VIOLATION = 5117,
            MISSING_SERVLET_REQUEST_PARAMETER = 5118,
            PROVIDER_IS_NOT_REACHABLE = 5119,
            SATIM_IS_NOT_REACHABLE = 5120
        }
    }
}
