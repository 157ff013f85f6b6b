using System;

namespace TorroRex.Common.Exceptions
{
    public static partial class KSAExceptionCode
    {
        public static readonly Enum BalanceTransfer_EXCEED_MAX_BALANCE_TRANSFER = HuaweiBss.BalanceTransfer_EXCEED_MAX_BALANCE_TRANSFER;
        public static readonly Enum BalanceTransfer_EXCEED_MAX_BALANCE_TRANSFER_DAILY = HuaweiBss.BalanceTransfer_EXCEED_MAX_BALANCE_TRANSFER_DAILY;
        public static readonly Enum BalanceTransfer_InsufficientBalance = HuaweiBss.BalanceTransfer_InsufficientBalance;
        public static readonly Enum BalanceTransfer_Transferee_Data_Plan = HuaweiBss.BalanceTransfer_Transferee_Data_Plan;
        public static readonly Enum BalanceTransfer_Transferee_Guest_Plan = HuaweiBss.BalanceTransfer_Transferee_Guest_Plan;
        public static readonly Enum BalanceTransfer_Transferee_PostPaid_Plan = HuaweiBss.BalanceTransfer_Transferee_PostPaid_Plan;
        public static readonly Enum BalanceTransfer_Transferor_Kids_Plan = HuaweiBss.BalanceTransfer_Transferor_Kids_Plan;
        public static readonly Enum BalanceTransfer_Transferor_Same_As_Transferee = HuaweiBss.BalanceTransfer_Transferor_Same_As_Transferee;
        public static readonly Enum Client_Account_Key_Required = HuaweiBss.Client_Account_Key_Required;
        public static readonly Enum Client_Not_Found = HuaweiBss.Client_Not_Found;
        public static readonly Enum Client_Phone_Required = HuaweiBss.Client_Phone_Required;
        public static readonly Enum GC_Convert_Medium_Unknown = HuaweiBss.GC_Convert_Medium_Unknown;
        public static readonly Enum General_PhoneNumberInvalidForRecharge = HuaweiBss.General_PhoneNumberInvalidForRecharge;
        public static readonly Enum Huawei118032454 = Huawei.Huawei118032454;
        public static readonly Enum Huawei1210000002 = Huawei.Huawei1210000002;
        public static readonly Enum Huawei1211000012 = Huawei.Huawei1211000012;
        public static readonly Enum Huawei1211000163 = Huawei.Huawei1211000163;
        public static readonly Enum Huawei1211000215 = Huawei.Huawei1211000215;
        public static readonly Enum Huawei1211000270 = Huawei.Huawei1211000270;
        public static readonly Enum Huawei1211000273 = Huawei.Huawei1211000273;
        public static readonly Enum Huawei1211000313 = Huawei.Huawei1211000313;
        public static readonly Enum Huawei1211000433 = Huawei.Huawei1211000433;
        public static readonly Enum Huawei1211000470 = Huawei.Huawei1211000470;
        public static readonly Enum Huawei1211000474 = Huawei.Huawei1211000474;
        public static readonly Enum Huawei1211000479 = Huawei.Huawei1211000479;
        public static readonly Enum Huawei1211000480 = Huawei.Huawei1211000480;
        public static readonly Enum Huawei1211000533 = Huawei.Huawei1211000533;
        public static readonly Enum Huawei1211000725 = Huawei.Huawei1211000725;
        public static readonly Enum Huawei1211000726 = Huawei.Huawei1211000726;
        public static readonly Enum Huawei1211000952 = Huawei.Huawei1211000952;
        public static readonly Enum Huawei1211000980 = Huawei.Huawei1211000980;
        public static readonly Enum Huawei1211000995 = Huawei.Huawei1211000995;
        public static readonly Enum Huawei1211002053 = Huawei.Huawei1211002053;
        public static readonly Enum Huawei1211002059 = Huawei.Huawei1211002059;
        public static readonly Enum Huawei1211002062 = Huawei.Huawei1211002062;
        public static readonly Enum Huawei1211003482 = Huawei.Huawei1211003482;
        public static readonly Enum Huawei1211004538 = Huawei.Huawei1211004538;
        public static readonly Enum Huawei1211008898 = Huawei.Huawei1211008898;
        public static readonly Enum Huawei1211010005 = Huawei.Huawei1211010005;
        public static readonly Enum Huawei1211992089 = Huawei.Huawei1211992089;
        public static readonly Enum Huawei1212000101 = Huawei.Huawei1212000101;
        public static readonly Enum Huawei1219080160 = Huawei.Huawei1219080160;
        public static readonly Enum Huawei1219081813 = Huawei.Huawei1219081813;
        public static readonly Enum Huawei1221080068 = Huawei.Huawei1221080068;
        public static readonly Enum Huawei1221080076 = Huawei.Huawei1221080076;
        public static readonly Enum Huawei1221080082 = Huawei.Huawei1221080082;
        public static readonly Enum Huawei1221080107 = Huawei.Huawei1221080107;
        public static readonly Enum Huawei1231000181 = Huawei.Huawei1231000181;
        public static readonly Enum Huawei1231000298 = Huawei.Huawei1231000298;
        public static readonly Enum Huawei230003 = Huawei.Huawei230003;
        public static readonly Enum Huawei230010 = Huawei.Huawei230010;
        public static readonly Enum Huawei230014 = Huawei.Huawei230014;
        public static readonly Enum Huawei230015 = Huawei.Huawei230015;
        public static readonly Enum Huawei230016 = Huawei.Huawei230016;
        public static readonly Enum Huawei230017 = Huawei.Huawei230017;
        public static readonly Enum Huawei230018 = Huawei.Huawei230018;
        public static readonly Enum Huawei230149 = Huawei.Huawei230149;
        public static readonly Enum Huawei230471 = Huawei.Huawei230471;
        public static readonly Enum Huawei230472 = Huawei.Huawei230472;
        public static readonly Enum Huawei230620 = Huawei.Huawei230620;
        public static readonly Enum Huawei230764 = Huawei.Huawei230764;
        public static readonly Enum Huawei820178 = Huawei.Huawei820178;
        public static readonly Enum Huawei823424 = Huawei.Huawei823424;
        public static readonly Enum Huawei823425 = Huawei.Huawei823425;
        public static readonly Enum Huawei824989 = Huawei.Huawei824989;
        public static readonly Enum Huawei_Balance_Not_Enough = Huawei.Huawei_Balance_Not_Enough;
        public static readonly Enum Huawei_QueryRechargeLogFailed = Huawei.Huawei_QueryRechargeLogFailed;
        public static readonly Enum Huawei_Transferee_Customer_Not_Found = Huawei.Huawei_Transferee_Customer_Not_Found;
        public static readonly Enum Order_PaymentNotDoneYet = HuaweiBss.Order_PaymentNotDoneYet;
        public static readonly Enum Order_RechargeFailed = HuaweiBss.Order_RechargeFailed;
        public static readonly Enum PrireNo_Junior_Account_Not_Registered = HuaweiBss.PrireNo_Junior_Account_Not_Registered;
        public static readonly Enum RechargeDenomination20000002 = HuaweiBss.RechargeDenomination20000002;
        public static readonly Enum RechargeDenomination20000004 = HuaweiBss.RechargeDenomination20000004;
        public static readonly Enum RechargeDenomination20000005 = HuaweiBss.RechargeDenomination20000005;
        public static readonly Enum RechargeDenomination_PhoneNumberInvalid = HuaweiBss.RechargeDenomination_PhoneNumberInvalid;
        public static readonly Enum RechargeDenomination_PlanNotFoundSingle = HuaweiBss.RechargeDenomination_PlanNotFoundSingle;
        public static readonly Enum RechargeDenomination_RechargeFailed = HuaweiBss.RechargeDenomination_RechargeFailed;
        public static readonly Enum Sharing_Benefit_Not_Found = HuaweiBss.Sharing_Benefit_Not_Found;
        public static readonly Enum TransferDenomination_Unkown = HuaweiBss.TransferDenomination_Unkown;

        public enum ChangePaymentType
        {
            SANotEnough = 23001
        }

        public enum Client
        {
            ClientNotFound = 20001,
            InvalidMsisdn = 20002,
            NationalityNotFound = 20003,
            NoServiceNumber = 20004,
            NotFound = 20005,
            NullParameterException_20007 = 20006
        }

        public enum FreeUnit
        {
            FreeUnit_370001 = 37001
        }

        public enum GatwayAccess
        {
            GatwayAccess_909003 = 90901
        }

        public enum Huawei
        {
            ActivationProcessFailed = 230001,
            ApiFailed = 230002,
            BadRequest = 230003,
            CanNotGetIccid = 230004,
            ChangeCustomerServiceNumber_KSAException = 230005,
            CreateSalesOrder_CustomerPending_KSAException = 230006,
            CreateSalesOrder_KSAException = 230007,
            CustomerNotFound = 230008,
            CustomerPending = 230009,
            EntityRequestObjectIsNull = 230010,
            EsimFailedToCreateSaleOrder = 230011,
            ExtraSimOrderTimedOut = 230012,
            GracePeriod_BenefitValidation_NotInGracePeriod = 230013,
            HuaweiHttpRequestNoDataModified = 230014,
            HuaweiOrderIdMissing = 230015,
            HuaweiQueryEntityIdsInputInvalid = 230016,
            HuaweiQuerySubInfoInputInvalid = 230017,
            HuaweiRequestNotFound = 230018,
            HuaweiSimModelNotFoundInNetwork = 230019,
            HuaweiSimSerialFailed = 230020,
            Huawei_1211000163 = 230021,
            Huawei_230002 = 230022,
            Huawei_230149 = 230023,
            Huawei_820178 = 230024,
            Huawei_No_Data_Modified = 230025,
            ICCID_OR_IMSI_EMPTY = 230026,
            InValidStatus = 230027,
            InternalServerError = 230028,
            InvalidPrefix_Hybrid_KSAException = 230029,
            InvalidRequest = 230030,
            MissingArgument = 230031,
            NUMBER_DOES_NOT_EXIST = 230032,
            NoAvailableNumbers = 230033,
            NoAvlEsimNumber = 230034,
            OfferingNotSubscribed = 230035,
            PLAN_NOT_RELEASED_WITH_CURRENT_CHANNEL = 230036,
            PartnerStatusIsInactive = 230037,
            Profile_230002 = 230038,
            RESOURCE_DOES_NOT_BELONG_TO_THIS_DEPARTMENT = 230039,
            RESOURCE_SOLD_KSAException = 230040,
            RepetitiveRequest = 230041,
            RequestFailed = 230042,
            ResourceIsSold = 230043,
            ResourceReserved = 230044,
            Response_Is_Null = 230045,
            SANotEnough = 230046,
            SimActivationFailed = 230047,
            SimSold = 230048,
            StatusIsInCorrect = 230049,
            UnpickMsisdnUnsuccessful = 230050,
            WrongICCIDOrWrongPUK = 230051,
            Huawei118032454 = 230052,
            Huawei1210000002 = 230053,
            Huawei1211000012 = 230054,
            Huawei1211000163 = 230055,
            Huawei1211000215 = 230056,
            Huawei1211000270 = 230057,
            Huawei1211000273 = 230058,
            Huawei1211000313 = 230059,
            Huawei1211000433 = 230060,
            Huawei1211000470 = 230061,
            Huawei1211000474 = 230062,
            Huawei1211000479 = 230063,
            Huawei1211000480 = 230064,
            Huawei1211000533 = 230065,
            Huawei1211000725 = 230066,
            Huawei1211000726 = 230067,
            Huawei1211000952 = 230068,
            Huawei1211000980 = 230069,
            Huawei1211000995 = 230070,
            Huawei1211002053 = 230071,
            Huawei1211002059 = 230072,
            Huawei1211002062 = 230073,
            Huawei1211003482 = 230074,
            Huawei1211004538 = 230075,
            Huawei1211008898 = 230076,
            Huawei1211010005 = 230077,
            Huawei1211992089 = 230078,
            Huawei1212000101 = 230079,
            Huawei1219080160 = 230080,
            Huawei1219081813 = 230081,
            Huawei1221080068 = 230082,
            Huawei1221080076 = 230083,
            Huawei1221080082 = 230084,
            Huawei1221080107 = 230085,
            Huawei1231000181 = 230086,
            Huawei1231000298 = 230087,
            Huawei230003 = 230088,
            Huawei230010 = 230089,
            Huawei230014 = 230090,
            Huawei230015 = 230091,
            Huawei230016 = 230092,
            Huawei230017 = 230093,
            Huawei230018 = 230094,
            Huawei230149 = 230095,
            Huawei230471 = 230096,
            Huawei230472 = 230097,
            Huawei230620 = 230098,
            Huawei230764 = 230099,
            Huawei820178 = 230100,
            Huawei823424 = 230101,
            Huawei823425 = 230102,
            Huawei824989 = 230103,
            Huawei_Balance_Not_Enough = 230104,
            Huawei_QueryRechargeLogFailed = 230105,
            Huawei_Transferee_Customer_Not_Found = 230106
        }

        public enum Offer
        {
            AvailablePrimaryOfferingNotExist = 22001
        }

        public enum Plan
        {
            PlanDoesntExist = 21001,
            Plan_Id_NotFound = 21002,
            PlansNotFound = 21003
        }

        public enum PrireNo
        {
            Junior_960003 = 96001
        }

        public enum SupplementaryOffering
        {
            NotFound = 22501
        }

        public enum HuaweiBss
        {
            BalanceTransfer_EXCEED_MAX_BALANCE_TRANSFER = 240001,
            BalanceTransfer_EXCEED_MAX_BALANCE_TRANSFER_DAILY = 240002,
            BalanceTransfer_InsufficientBalance = 240003,
            BalanceTransfer_Transferee_Data_Plan = 240004,
            BalanceTransfer_Transferee_Guest_Plan = 240005,
            BalanceTransfer_Transferee_PostPaid_Plan = 240006,
            BalanceTransfer_Transferor_Kids_Plan = 240007,
            BalanceTransfer_Transferor_Same_As_Transferee = 240008,
            Client_Account_Key_Required = 240009,
            Client_Not_Found = 240010,
            Client_Phone_Required = 240011,
            GC_Convert_Medium_Unknown = 240012,
            General_PhoneNumberInvalidForRecharge = 240013,
            Order_PaymentNotDoneYet = 240014,
            Order_RechargeFailed = 240015,
            PrireNo_Junior_Account_Not_Registered = 240016,
            RechargeDenomination20000002 = 240017,
            RechargeDenomination20000004 = 240018,
            RechargeDenomination20000005 = 240019,
            RechargeDenomination_PhoneNumberInvalid = 240020,
            RechargeDenomination_PlanNotFoundSingle = 240021,
            RechargeDenomination_RechargeFailed = 240022,
            Sharing_Benefit_Not_Found = 240023,
            TransferDenomination_Unkown = 240024
        }
    }
}
