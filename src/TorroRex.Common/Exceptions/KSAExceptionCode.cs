/*
 * Defines the error codes as public enums nested in one static class, one enum per area, plus a
 * list of static fields that each hold one of those enum members already boxed as Enum. The other
 * part of the class turns a code into the text "EnumName.MemberName" with GetType().Name and
 * ToString, and parses that text back by finding the nested type by name and calling Enum.Parse.
 * This makes the nested enum names and member names part of any stored identifier. Numbers are not
 * unique across enums, and not always within one: many enums start at zero and several reuse
 * numbers found elsewhere. So the enum type plus the member name, not the number, tells two codes
 * apart.
 */
using System;

namespace TorroRex.Common.Exceptions
{
    public static partial class KSAExceptionCode
    {
        /// <summary>
        /// This is a const rather than a static readonly Enum because a const may have an enum
        /// type, while a const of type Enum could only be null. It is typed Interests and holds
        /// 5300. C# copies a const into each caller at compile time, so code in another assembly
        /// keeps the old number until it is rebuilt. When passed to GetKSAEnumIdentifier it is
        /// boxed there and yields "Interests.Interest".
        /// </summary>
        public const Interests Interest = Interests.Interest;
        /// <summary>
        /// Each field from here on boxes one enum member once, when the class's static fields are
        /// initialized, and stores it as System.Enum. The box keeps the concrete enum type, so
        /// GetType().Name gives the nested enum's name, and this field yields
        /// "ApiKey.AdjustEventApiKeyInvalid". Compare these fields with Equals and not ==, because
        /// == on two Enum references compares the boxes themselves, and a value boxed anywhere else
        /// is a different box.
        /// </summary>
        public static readonly Enum AdjustEventApiKeyInvalid = ApiKey.AdjustEventApiKeyInvalid;
        /// <summary>
        /// ApiKey numbers its two members from 1, so this field holds 2 and
        /// AdjustEventApiKeyInvalid holds 1.
        /// </summary>
        public static readonly Enum AdjustEventApiKeyMissing = ApiKey.AdjustEventApiKeyMissing;
        /// <summary>
        /// FlatA gives no explicit values, so its members count up from 0 in declaration order and
        /// this field holds 0. The digits inside names such as Client20028 are not the value:
        /// Client20028 is 4.
        /// </summary>
        public static readonly Enum GeneralStoreNameError = FlatA.GeneralStoreNameError;
        public static readonly Enum WrongImportSheetHeader = FlatA.WrongImportSheetHeader;
        public static readonly Enum Email470001 = FlatA.Email470001;
        public static readonly Enum StoreCoordinatesError = FlatA.StoreCoordinatesError;
        /// <summary>
        /// Client20028, Client20023 and Client20022 hold 4, 5 and 6. A member inserted above them
        /// in FlatA would shift all three by one, which changes any number already stored or sent
        /// but leaves the "FlatA.Name" text unchanged.
        /// </summary>
        public static readonly Enum Client20028 = FlatA.Client20028;
        public static readonly Enum Client20023 = FlatA.Client20023;
        public static readonly Enum Client20022 = FlatA.Client20022;
        public static readonly Enum GeneralStoreCoordinatesError = FlatA.GeneralStoreCoordinatesError;
        public static readonly Enum GeneralStoreTypeIdError = FlatA.GeneralStoreTypeIdError;
        /// <summary>
        /// Client20009 is FlatA 9. The Client enum's Client_20009 and ClientNotFound_20009 are
        /// different members with different identifiers, so neither parses to this one.
        /// </summary>
        public static readonly Enum Client20009 = FlatA.Client20009;
        /// <summary>
        /// SecondaryLine590007 is FlatA 10 and is not a member of the SecondaryLine enum, whose
        /// values run from 5900 to 5907.
        /// </summary>
        public static readonly Enum SecondaryLine590007 = FlatA.SecondaryLine590007;
        public static readonly Enum WrongParameters = FlatA.WrongParameters;
        /// <summary>
        /// BlacklistedNationalID550002 is FlatA 12. The BlacklistedNationalID enum, at 4020 to
        /// 4022, plays no part here.
        /// </summary>
        public static readonly Enum BlacklistedNationalID550002 = FlatA.BlacklistedNationalID550002;
        public static readonly Enum Client20003 = FlatA.Client20003;
        public static readonly Enum WrongStoreId = FlatA.WrongStoreId;
        public static readonly Enum NullableStore = FlatA.NullableStore;
        /// <summary>
        /// This Huawei230018 is FlatA 16. The Huawei enum has a member with the same name at
        /// 230094, and the two give different identifiers, "FlatA.Huawei230018" and
        /// "Huawei.Huawei230018". This field only ever yields the first.
        /// </summary>
        public static readonly Enum Huawei230018 = FlatA.Huawei230018;
        public static readonly Enum Client20005 = FlatA.Client20005;
        /// <summary>
        /// User21005 and User21000 are FlatA 18 and 20. The User enum is separate and numbered 0 to
        /// 5, where UserNotFound_21000 is 2.
        /// </summary>
        public static readonly Enum User21005 = FlatA.User21005;
        public static readonly Enum AddStoreModelEmpty = FlatA.AddStoreModelEmpty;
        public static readonly Enum User21000 = FlatA.User21000;
        /// <summary>
        /// General10102 is FlatA 21 and is a different code from General.InvalidPassword_10102,
        /// which counts out to 110.
        /// </summary>
        public static readonly Enum General10102 = FlatA.General10102;
        public static readonly Enum Client20002 = FlatA.Client20002;
        /// <summary>
        /// These three point into ESimInstallationInstruction and hold 4120, 4121 and 4122. The
        /// prefix before the underscore names the enum the value comes from.
        /// </summary>
        public static readonly Enum ESimInstallationInstruction_CreationError = ESimInstallationInstruction.CreationError;
        public static readonly Enum ESimInstallationInstruction_NoInstructionFound = ESimInstallationInstruction.NoInstructionFound;
        public static readonly Enum ESimInstallationInstruction_UpdateError = ESimInstallationInstruction.UpdateError;
        /// <summary>
        /// InvalidRequest is General's first explicit value, 100. General.Invalid_Request is a
        /// separate member at 115. Enum.Parse as GetKSAEnumValue calls it matches names
        /// case-sensitively and exactly, so neither text ever parses to the other.
        /// </summary>
        public static readonly Enum General_InvalidRequest = General.InvalidRequest;
        /// <summary>
        /// Every HuaweiBss member has an explicit value, so these fields keep their numbers if
        /// HuaweiBss is reordered. This one is 240001.
        /// </summary>
        public static readonly Enum BalanceTransfer_EXCEED_MAX_BALANCE_TRANSFER = HuaweiBss.BalanceTransfer_EXCEED_MAX_BALANCE_TRANSFER;
        public static readonly Enum BalanceTransfer_EXCEED_MAX_BALANCE_TRANSFER_DAILY = HuaweiBss.BalanceTransfer_EXCEED_MAX_BALANCE_TRANSFER_DAILY;
        public static readonly Enum BalanceTransfer_InsufficientBalance = HuaweiBss.BalanceTransfer_InsufficientBalance;
        public static readonly Enum BalanceTransfer_Transferee_Data_Plan = HuaweiBss.BalanceTransfer_Transferee_Data_Plan;
        public static readonly Enum BalanceTransfer_Transferee_Guest_Plan = HuaweiBss.BalanceTransfer_Transferee_Guest_Plan;
        public static readonly Enum BalanceTransfer_Transferee_PostPaid_Plan = HuaweiBss.BalanceTransfer_Transferee_PostPaid_Plan;
        public static readonly Enum BalanceTransfer_Transferor_Kids_Plan = HuaweiBss.BalanceTransfer_Transferor_Kids_Plan;
        public static readonly Enum BalanceTransfer_Transferor_Same_As_Transferee = HuaweiBss.BalanceTransfer_Transferor_Same_As_Transferee;
        public static readonly Enum Client_Account_Key_Required = HuaweiBss.Client_Account_Key_Required;
        /// <summary>
        /// Client_Not_Found here is HuaweiBss 240010. It is neither Client.Client_Not_Found (4407)
        /// nor Client.NotFound (4401), which the Client_NotFound field further down holds.
        /// </summary>
        public static readonly Enum Client_Not_Found = HuaweiBss.Client_Not_Found;
        public static readonly Enum Client_Phone_Required = HuaweiBss.Client_Phone_Required;
        public static readonly Enum GC_Convert_Medium_Unknown = HuaweiBss.GC_Convert_Medium_Unknown;
        public static readonly Enum General_PhoneNumberInvalidForRecharge = HuaweiBss.General_PhoneNumberInvalidForRecharge;
        /// <summary>
        /// The HuaweiNNNN fields from here point at the Huawei enum's explicitly numbered block.
        /// Huawei118032454 holds 230052, and the digits in each name differ from its value.
        /// </summary>
        public static readonly Enum Huawei118032454 = Huawei.Huawei118032454;
        public static readonly Enum Huawei1210000002 = Huawei.Huawei1210000002;
        public static readonly Enum Huawei1211000012 = Huawei.Huawei1211000012;
        /// <summary>
        /// Huawei1211000163 holds 230055. The Huawei enum also declares Huawei_1211000163 as equal
        /// to this member, so two names share one value and ToString on it may return either of
        /// them. GetKSAEnumIdentifier can therefore give "Huawei.Huawei_1211000163" or
        /// "Huawei.Huawei1211000163", and both parse back to 230055.
        /// </summary>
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
        /// <summary>
        /// Huawei230003 holds 230088. The value 230003 belongs in the same enum to BadRequest, and
        /// ITG.ITG230003 holds it as well.
        /// </summary>
        public static readonly Enum Huawei230003 = Huawei.Huawei230003;
        public static readonly Enum Huawei230010 = Huawei.Huawei230010;
        public static readonly Enum Huawei230014 = Huawei.Huawei230014;
        public static readonly Enum Huawei230015 = Huawei.Huawei230015;
        public static readonly Enum Huawei230016 = Huawei.Huawei230016;
        public static readonly Enum Huawei230017 = Huawei.Huawei230017;
        public static readonly Enum Huawei230149 = Huawei.Huawei230149;
        public static readonly Enum Huawei230471 = Huawei.Huawei230471;
        public static readonly Enum Huawei230472 = Huawei.Huawei230472;
        public static readonly Enum Huawei230620 = Huawei.Huawei230620;
        public static readonly Enum Huawei230764 = Huawei.Huawei230764;
        public static readonly Enum Huawei820178 = Huawei.Huawei820178;
        public static readonly Enum Huawei823424 = Huawei.Huawei823424;
        public static readonly Enum Huawei823425 = Huawei.Huawei823425;
        public static readonly Enum Huawei824989 = Huawei.Huawei824989;
        /// <summary>
        /// These are the last three explicit Huawei values, 230104 to 230106.
        /// </summary>
        public static readonly Enum Huawei_Balance_Not_Enough = Huawei.Huawei_Balance_Not_Enough;
        public static readonly Enum Huawei_QueryRechargeLogFailed = Huawei.Huawei_QueryRechargeLogFailed;
        public static readonly Enum Huawei_Transferee_Customer_Not_Found = Huawei.Huawei_Transferee_Customer_Not_Found;
        /// <summary>
        /// Order_ is only a prefix here: these two point into HuaweiBss at 240014 and 240015, not
        /// into the Order enum.
        /// </summary>
        public static readonly Enum Order_PaymentNotDoneYet = HuaweiBss.Order_PaymentNotDoneYet;
        public static readonly Enum Order_RechargeFailed = HuaweiBss.Order_RechargeFailed;
        /// <summary>
        /// PrireNo_Junior_Account_Not_Registered is HuaweiBss 240016, not a member of the PrireNo
        /// enum, which holds 96001 and 96002.
        /// </summary>
        public static readonly Enum PrireNo_Junior_Account_Not_Registered = HuaweiBss.PrireNo_Junior_Account_Not_Registered;
        /// <summary>
        /// RechargeDenomination20000002 and the HuaweiBss fields after it, through
        /// TransferDenomination_Unkown, hold 240017 to 240024. The RechargeDenomination enum itself
        /// is reached only by the RechargeDenomination_INVALID_MSISDN and INVALID_TOPUPPLAN fields.
        /// </summary>
        public static readonly Enum RechargeDenomination20000002 = HuaweiBss.RechargeDenomination20000002;
        public static readonly Enum RechargeDenomination20000004 = HuaweiBss.RechargeDenomination20000004;
        public static readonly Enum RechargeDenomination20000005 = HuaweiBss.RechargeDenomination20000005;
        public static readonly Enum RechargeDenomination_PhoneNumberInvalid = HuaweiBss.RechargeDenomination_PhoneNumberInvalid;
        public static readonly Enum RechargeDenomination_PlanNotFoundSingle = HuaweiBss.RechargeDenomination_PlanNotFoundSingle;
        public static readonly Enum RechargeDenomination_RechargeFailed = HuaweiBss.RechargeDenomination_RechargeFailed;
        public static readonly Enum Sharing_Benefit_Not_Found = HuaweiBss.Sharing_Benefit_Not_Found;
        public static readonly Enum TransferDenomination_Unkown = HuaweiBss.TransferDenomination_Unkown;
        /// <summary>
        /// DToneFlat holds 360001 and 360003. 360003 is also SematiFlat.Semati360003, so the number
        /// alone cannot tell those two codes apart.
        /// </summary>
        public static readonly Enum DTone360001 = DToneFlat.DTone360001;
        public static readonly Enum DTone360003 = DToneFlat.DTone360003;
        /// <summary>
        /// General10716 and General99999 hold the numbers in their names. The four GeneralFlat
        /// members after 99999 are implicit and continue from 100000.
        /// </summary>
        public static readonly Enum General10716 = GeneralFlat.General10716;
        public static readonly Enum General99999 = GeneralFlat.General99999;
        /// <summary>
        /// ITG values equal the digits in their names: 230002, 230003, 230014 and 230401. The first
        /// three are also Huawei enum values, namely ApiFailed, BadRequest and
        /// HuaweiHttpRequestNoDataModified.
        /// </summary>
        public static readonly Enum ITG230002 = ITG.ITG230002;
        public static readonly Enum ITG230003 = ITG.ITG230003;
        public static readonly Enum ITG230014 = ITG.ITG230014;
        public static readonly Enum ITG230401 = ITG.ITG230401;
        /// <summary>
        /// SematiFlat uses 360002 and 360003, unlike the Semati enum, which runs from 5000 to 5032.
        /// </summary>
        public static readonly Enum Semati360002 = SematiFlat.Semati360002;
        public static readonly Enum Semati360003 = SematiFlat.Semati360003;
        /// <summary>
        /// WBK values run from 950001 to 950004, matching their names.
        /// </summary>
        public static readonly Enum WBK950001 = WBK.WBK950001;
        public static readonly Enum WBK950002 = WBK.WBK950002;
        public static readonly Enum WBK950003 = WBK.WBK950003;
        public static readonly Enum WBK950004 = WBK.WBK950004;
        /// <summary>
        /// SimCard.SimCardInfo is 5400. The field shares its member's name, so callers write it
        /// without an enum prefix.
        /// </summary>
        public static readonly Enum SimCardInfo = SimCard.SimCardInfo;
        /// <summary>
        /// General.DataMissing has no explicit value. Counting on from InvalidParameter = 101 one
        /// per member, it lands at 149.
        /// </summary>
        public static readonly Enum General_DataMissing = General.DataMissing;
        /// <summary>
        /// Order.MSISDN_Has_Not_Been_Verified is 4601, the member right after INVALID_ORDER_ID =
        /// 4600.
        /// </summary>
        public static readonly Enum Order__MSISDN_Has_Not_Been_Verified = Order.MSISDN_Has_Not_Been_Verified;
        /// <summary>
        /// Client.NotFound is 4401. The Client enum holds several similar names, such as
        /// ClientNotFound (4060), ClientIsNotFound (4403), Client_Not_Found (4407) and
        /// CLIENT_NOT_FOUND (4411). Each is its own value and identifier.
        /// </summary>
        public static readonly Enum Client_NotFound = Client.NotFound;
        /// <summary>
        /// RechargeDenomination.INVALID_MSISDN and INVALID_TOPUPPLAN are the explicit 6003 and
        /// 6004.
        /// </summary>
        public static readonly Enum RechargeDenomination_INVALID_MSISDN = RechargeDenomination.INVALID_MSISDN;
        public static readonly Enum RechargeDenomination_INVALID_TOPUPPLAN = RechargeDenomination.INVALID_TOPUPPLAN;
        /// <summary>
        /// Settings.NotFound is 4282. Settings_Does_Not_Exist at 4280 is a different code.
        /// </summary>
        public static readonly Enum Settings_NotFound = Settings.NotFound;
        /// <summary>
        /// These five point at the tail of Client, where every member after NationalityNull = 4405
        /// is implicit. ClientIdRequired works out to 4457 and WrongHeader to 4461, so inserting a
        /// Client member before them moves their numbers.
        /// </summary>
        public static readonly Enum ClientIdRequired = Client.ClientIdRequired;
        public static readonly Enum ClientProfileNotFound = Client.ClientProfileNotFound;
        public static readonly Enum MSISDNCouldNotBeEmpty = Client.MSISDNCouldNotBeEmpty;
        public static readonly Enum NationalityRequired = Client.NationalityRequired;
        public static readonly Enum WrongHeader = Client.WrongHeader;
        /// <summary>
        /// ClientAddress counts up from AddressIDNotFound = 5200, so DuplicatedName is 5201 and
        /// InvalidZipcode, the last field in this group, is 5210.
        /// </summary>
        public static readonly Enum ClientAddress_AddressIDNotFound = ClientAddress.AddressIDNotFound;
        public static readonly Enum ClientAddress_DuplicatedName = ClientAddress.DuplicatedName;
        public static readonly Enum ClientAddress_EmptyName = ClientAddress.EmptyName;
        public static readonly Enum ClientAddress_FailedToCreate = ClientAddress.FailedToCreate;
        public static readonly Enum ClientAddress_FailedToUpdate = ClientAddress.FailedToUpdate;
        public static readonly Enum ClientAddress_InvalidAddressLine1 = ClientAddress.InvalidAddressLine1;
        public static readonly Enum ClientAddress_InvalidAddressLine2 = ClientAddress.InvalidAddressLine2;
        public static readonly Enum ClientAddress_InvalidCity = ClientAddress.InvalidCity;
        public static readonly Enum ClientAddress_InvalidName = ClientAddress.InvalidName;
        public static readonly Enum ClientAddress_InvalidProvince = ClientAddress.InvalidProvince;
        public static readonly Enum ClientAddress_InvalidZipcode = ClientAddress.InvalidZipcode;
        /// <summary>
        /// Plan.NotFound is 21004, the first implicit member after PlansNotFound = 21003.
        /// Plan.PlanNotFound, held by Plan_PlanNotFound, is 21006.
        /// </summary>
        public static readonly Enum Plan_NotFound = Plan.NotFound;
        /// <summary>
        /// Offer.Service_NumberHasNoPrimaryOffer is the explicit 22003.
        /// </summary>
        public static readonly Enum Offer_Service_NumberHasNoPrimaryOffer = Offer.Service_NumberHasNoPrimaryOffer;
        /// <summary>
        /// ReferralCode.NotValidMSISDN is the explicit 63006.
        /// </summary>
        public static readonly Enum ReferralCode_NotValidMSISDN = ReferralCode.NotValidMSISDN;
        /// <summary>
        /// These five AcquisitionPromoCode fields hold the explicit 64001 to 64005.
        /// AddPromoCodeLogFailed, held by a later field, is the implicit 64008.
        /// </summary>
        public static readonly Enum AcquisitionPromoCode_NotFound = AcquisitionPromoCode.NotFound;
        public static readonly Enum AcquisitionPromoCode_NotApplicable = AcquisitionPromoCode.NotApplicable;
        public static readonly Enum AcquisitionPromoCode_ExpirePromoCode = AcquisitionPromoCode.ExpirePromoCode;
        public static readonly Enum AcquisitionPromoCode_AlreadyRedeemed = AcquisitionPromoCode.AlreadyRedeemed;
        public static readonly Enum AcquisitionPromoCode_WrongFile = AcquisitionPromoCode.WrongFile;
        /// <summary>
        /// EtisalFlat sets 530001, 530002, 530003 and 530005 explicitly, leaving 530004 unused. The
        /// Etisal enum is separate and starts at 530010.
        /// </summary>
        public static readonly Enum Etisal530001 = EtisalFlat.Etisal530001;
        public static readonly Enum Etisal530002 = EtisalFlat.Etisal530002;
        public static readonly Enum Etisal530003 = EtisalFlat.Etisal530003;
        public static readonly Enum Etisal530005 = EtisalFlat.Etisal530005;
        /// <summary>
        /// Client20004 and Client20033 come from EtisalFlat, unlike the other ClientNNNNN fields,
        /// which come from FlatA. They are implicit after 530005, so they hold 530006 and 530007.
        /// </summary>
        public static readonly Enum Client20004 = EtisalFlat.Client20004;
        public static readonly Enum Client20033 = EtisalFlat.Client20033;
        /// <summary>
        /// General10714 is EtisalFlat 530008, the last implicit member there.
        /// </summary>
        public static readonly Enum General10714 = EtisalFlat.General10714;
        /// <summary>
        /// TCC values equal the digits in their names and run from 99100 to 99169 with gaps.
        /// </summary>
        public static readonly Enum TCC99100 = TCC.TCC99100;
        public static readonly Enum TCC99104 = TCC.TCC99104;
        public static readonly Enum TCC99105 = TCC.TCC99105;
        public static readonly Enum TCC99106 = TCC.TCC99106;
        public static readonly Enum TCC99108 = TCC.TCC99108;
        public static readonly Enum TCC99110 = TCC.TCC99110;
        public static readonly Enum TCC99111 = TCC.TCC99111;
        public static readonly Enum TCC99113 = TCC.TCC99113;
        public static readonly Enum TCC99141 = TCC.TCC99141;
        public static readonly Enum TCC99160 = TCC.TCC99160;
        public static readonly Enum TCC99161 = TCC.TCC99161;
        public static readonly Enum TCC99162 = TCC.TCC99162;
        public static readonly Enum TCC99169 = TCC.TCC99169;
        /// <summary>
        /// TroubleTicket560001 is 560001, the same number as Commitment.Commitment560001. Only the
        /// enum name separates the two.
        /// </summary>
        public static readonly Enum TroubleTicket560001 = TroubleTicket.TroubleTicket560001;
        /// <summary>
        /// SimReplacement holds 231001 to 231004. The Huawei_ prefix on these member names does not
        /// put them in the Huawei enum.
        /// </summary>
        public static readonly Enum Huawei_ActivateSimReplacementError = SimReplacement.Huawei_ActivateSimReplacementError;
        public static readonly Enum Huawei_SIMInfoEmpty = SimReplacement.Huawei_SIMInfoEmpty;
        public static readonly Enum Huawei_SIM_HAS_BEEN_SOLD = SimReplacement.Huawei_SIM_HAS_BEEN_SOLD;
        public static readonly Enum Huawei_SIM_PRODUCT_TYPE_NOT_MATCH = SimReplacement.Huawei_SIM_PRODUCT_TYPE_NOT_MATCH;
        /// <summary>
        /// Order320001 and Order320002 restart Order's numbering at 320001. Every implicit Order
        /// member after them continues from 320002.
        /// </summary>
        public static readonly Enum Order320001 = Order.Order320001;
        public static readonly Enum Order320002 = Order.Order320002;
        /// <summary>
        /// The GeneralFlat members after General99999 are implicit: General_SystemError is 100000,
        /// INT_NoPlanDetails 100001, MSISDN_MissingInDB 100002 and ValueAdded_UpdateFailed 100003.
        /// </summary>
        public static readonly Enum General_SystemError = GeneralFlat.General_SystemError;
        public static readonly Enum INT_NoPlanDetails = GeneralFlat.INT_NoPlanDetails;
        public static readonly Enum MSISDN_MissingInDB = GeneralFlat.MSISDN_MissingInDB;
        public static readonly Enum ValueAdded_UpdateFailed = GeneralFlat.ValueAdded_UpdateFailed;
        /// <summary>
        /// SharedBenefitFlat counts on from SharedBenefitsDisabled = 380001, so these fourteen
        /// fields hold 380001 to 380014 in declaration order. For example, SharedBenefit_Max5Lines
        /// is 380012.
        /// </summary>
        public static readonly Enum SharedBenefitsDisabled = SharedBenefitFlat.SharedBenefitsDisabled;
        public static readonly Enum SharedBenefitInvalid = SharedBenefitFlat.SharedBenefitInvalid;
        public static readonly Enum SharedBenefit_CreationFailed = SharedBenefitFlat.SharedBenefit_CreationFailed;
        public static readonly Enum SharedBenefit_DeleteFailed = SharedBenefitFlat.SharedBenefit_DeleteFailed;
        public static readonly Enum SharedBenefit_DoesNotExist = SharedBenefitFlat.SharedBenefit_DoesNotExist;
        public static readonly Enum SharedBenefit_IncorrectNumber = SharedBenefitFlat.SharedBenefit_IncorrectNumber;
        public static readonly Enum SharedBenefit_CanNotTransferForSamePhoneNumber = SharedBenefitFlat.SharedBenefit_CanNotTransferForSamePhoneNumber;
        public static readonly Enum SharedBenefit_CanNotTransferForLegacyNumber = SharedBenefitFlat.SharedBenefit_CanNotTransferForLegacyNumber;
        public static readonly Enum SharedBenefit_CanNotTransferForGuestPlan = SharedBenefitFlat.SharedBenefit_CanNotTransferForGuestPlan;
        public static readonly Enum SharedBenefit_NoExpiredPlan = SharedBenefitFlat.SharedBenefit_NoExpiredPlan;
        public static readonly Enum SharedBenefit_NotfoundForOffering = SharedBenefitFlat.SharedBenefit_NotfoundForOffering;
        public static readonly Enum SharedBenefit_Max5Lines = SharedBenefitFlat.SharedBenefit_Max5Lines;
        public static readonly Enum SharedBenefit_AlreadyShared = SharedBenefitFlat.SharedBenefit_AlreadyShared;
        public static readonly Enum SharedBenefit_ArabicDigits = SharedBenefitFlat.SharedBenefit_ArabicDigits;
        /// <summary>
        /// Payment.NotFound is implicit after UnableToRegisterOnMSISDN = 6225, so it is 6226. It is
        /// not Payment.Not_Found, which is 6209.
        /// </summary>
        public static readonly Enum Payment_NotFound = Payment.NotFound;
        /// <summary>
        /// These Order fields point at implicit members after Order320002:
        /// RecentActivationAttempted is 320010, PaymentNotCleared 320009, NotReadyForActivation
        /// 320008 and EsimReplacementNotAllowedDueToNewOfferingIsNotAvailable 320007.
        /// </summary>
        public static readonly Enum Order_RecentActivationAttempted = Order.RecentActivationAttempted;
        public static readonly Enum Order_PaymentNotCleared = Order.PaymentNotCleared;
        /// <summary>
        /// Order.OrderNotFound belongs to Order's lower run, at 4604, and is a different code from
        /// Order.NotFound at 320004.
        /// </summary>
        public static readonly Enum Order_OrderNotFound = Order.OrderNotFound;
        public static readonly Enum Order_NotReadyForActivation = Order.NotReadyForActivation;
        public static readonly Enum Order_EsimReplacementNotAllowedDueToNewOfferingIsNotAvailable = Order.EsimReplacementNotAllowedDueToNewOfferingIsNotAvailable;
        /// <summary>
        /// Huawei.RecordNotFound is the only Huawei member without an explicit value, so it follows
        /// Huawei_InvalidBenefitBalance = 230107 and is 230108.
        /// </summary>
        public static readonly Enum Huawei_RecordNotFound = Huawei.RecordNotFound;
        /// <summary>
        /// This field points at the same member as the Huawei230472 field, Huawei.Huawei230472
        /// (230097), but through a separate box. The two fields are therefore Equals but not ==.
        /// </summary>
        public static readonly Enum Huawei_Huawei230472 = Huawei.Huawei230472;
        /// <summary>
        /// Client.AccountNotFound is the last Client member, 4463.
        /// </summary>
        public static readonly Enum Client_AccountNotFound = Client.AccountNotFound;
        /// <summary>
        /// ClientMSISDN.AddFailed is 61002, one past NotFound = 61001. ClientMSISDNNotFound sits
        /// apart at 6400.
        /// </summary>
        public static readonly Enum ClientMSISDN_AddFailed = ClientMSISDN.AddFailed;
        /// <summary>
        /// Activation.ActivationSuspended is implicit after OrderStatusUpdateErrorCode = 4203,
        /// which makes it 4211.
        /// </summary>
        public static readonly Enum Activation_ActivationSuspended = Activation.ActivationSuspended;
        public static readonly Enum AcquisitionPromoCode_AddPromoCodeLogFailed = AcquisitionPromoCode.AddPromoCodeLogFailed;
        /// <summary>
        /// EContract numbers 980001 to 980004 and then 980006, leaving 980005 unused.
        /// EContract_NotFound points at EContractNotFound, which is 980007.
        /// </summary>
        public static readonly Enum EContract_0001 = EContract.EContract_0001;
        public static readonly Enum EContract_0002 = EContract.EContract_0002;
        public static readonly Enum EContract_0003 = EContract.EContract_0003;
        public static readonly Enum EContract_0004 = EContract.EContract_0004;
        public static readonly Enum EContract_0006 = EContract.EContract_0006;
        public static readonly Enum EContract_NotFound = EContract.EContractNotFound;
        /// <summary>
        /// Client.InvalidMsisdn is 4406, the first implicit member after NationalityNull.
        /// </summary>
        public static readonly Enum Client_InvalidMsisdn = Client.InvalidMsisdn;
        public static readonly Enum Plan_PlanNotFound = Plan.PlanNotFound;
        /// <summary>
        /// Plan.TagNotMatchedWithPlan is the last Plan member, 21021.
        /// </summary>
        public static readonly Enum Plan_TagNotMatchedWithPlan = Plan.TagNotMatchedWithPlan;
        /// <summary>
        /// Order.JuniorMax is the last Order member, 320011.
        /// </summary>
        public static readonly Enum Order_JuniorMax = Order.JuniorMax;
        /// <summary>
        /// Attachment.DownloadFile is 4003, following InvalidId at 4002.
        /// </summary>
        public static readonly Enum DownloadFile = Attachment.DownloadFile;
        /// <summary>
        /// EsimInfo.MsisdnNotRegisteredForClient is the explicit 995001.
        /// </summary>
        public static readonly Enum EsimInfo_MsisdnNotRegisteredForClient = EsimInfo.MsisdnNotRegisteredForClient;

        /// <summary>
        /// The enums are public and nested in this class because GetKSAEnumValue finds them with
        /// typeof(KSAExceptionCode).GetNestedType(name), which returns only public nested types.
        /// Renaming one changes every stored identifier for it, and moving one out or making it
        /// non-public makes that lookup return null, so Enum.Parse throws. None gives an underlying
        /// type, so all values are int.
        /// </summary>
        public enum ApiKey
        {
            AdjustEventApiKeyInvalid = 1,
            AdjustEventApiKeyMissing = 2
        }

        /// <summary>
        /// General sets only 100 and 101, and the rest are implicit, so each member's value is 102
        /// plus its position after InvalidParameter. PasswordsDontMatch_10110 is 107 and
        /// SuspensionMessage is 164. Adding a member anywhere but at the end renumbers everything
        /// below it.
        /// </summary>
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
            ValueRequired,
            ClientIdNull,
            EmptyCredentials,
            General_10001,
            General_10401,
            InvalidCredentials,
            InvalidMsisdnFormat,
            LackOfInformation,
            MissingClientId,
            PasswordsDoNotMatch,
            PhoneNotFound,
            SamePassword,
            ServiceNotAvailable,
            Unauthenticated,
            WeakPassword,
            DataMissing,
            NullModel,
            AutoPaymentDisabled,
            OrderCreationFailed,
            ReqiredParameters,
            Servicer_Error,
            UnAuthorizedAccess,
            InvalidParameters_MissingData,
            UnblockNIDEmailIsNull,
            VALIDATION_ERROR,
            CompanySettingsFailed,
            NullDataRecieved,
            NullRequestObject,
            General_Error_Occurred,
            IncorrectParameters,
            SuspensionMessage
        }

        /// <summary>
        /// MeasureUnit has a single member at 1800.
        /// </summary>
        public enum MeasureUnit
        {
            MeasureUnitNotFound = 1800
        }

        /// <summary>
        /// EarlyAccessCode and the enums down to SecurityPIN have no explicit values, so each
        /// starts at 0. A default or uninitialized variable of such a type equals its first member,
        /// here NotFound.
        /// </summary>
        public enum EarlyAccessCode
        {
            NotFound,
            AlreadyRequested
        }

        /// <summary>
        /// Upload counts from 0 for UploadFailed to 6 for EmptyField.
        /// </summary>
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

        /// <summary>
        /// In OTP, OtpRecordNotExist is 0, OtpExpired is 1 and OtpConfirmationCodeInvalid is 2.
        /// </summary>
        public enum OTP
        {
            OtpRecordNotExist,
            OtpExpired,
            OtpConfirmationCodeInvalid
        }

        /// <summary>
        /// AdminClaim's only member is 0.
        /// </summary>
        public enum AdminClaim
        {
            Cannot_Verify_450001
        }

        /// <summary>
        /// Invalid_Value_Min_Required_Version is 0, the same number as AdminClaim's only member.
        /// </summary>
        public enum AppVersion
        {
            Invalid_Value_Min_Required_Version
        }

        /// <summary>
        /// SMS values follow declaration order, not the digits: SMS_002 is 0, SMS_001 is 1, SMS_003
        /// is 2 and SMS_004 is 3.
        /// </summary>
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

        /// <summary>
        /// In User, NotFound is 0, InvalidEmailFormat_21001 is 1 and UserNotFound_21000 is 2,
        /// continuing to EmailAlreadyExists_21002 at 5.
        /// </summary>
        public enum User
        {
            NotFound,
            InvalidEmailFormat_21001,
            UserNotFound_21000,
            InvalidPhoneNumberFormat_21003,
            InvalidPermissionCombination_21004,
            EmailAlreadyExists_21002
        }

        /// <summary>
        /// SecurityPIN runs from 0 to 3: OperationFailed, NotFound, InvalidPIN, LockedOut.
        /// </summary>
        public enum SecurityPIN
        {
            OperationFailed,
            NotFound,
            InvalidPIN,
            LockedOut
        }

        /// <summary>
        /// FlatA is the source of most unprefixed fields at the top. Its 23 members hold 0 to 22,
        /// with Client20002 last.
        /// </summary>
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

        /// <summary>
        /// Attachment sets InvalidIds to 4000 and SFTPUploadFailed to 4001 explicitly. InvalidId
        /// and DownloadFile follow at 4002 and 4003.
        /// </summary>
        public enum Attachment
        {
            InvalidIds = 4000,
            SFTPUploadFailed = 4001,
            InvalidId,
            DownloadFile
        }

        /// <summary>
        /// BlacklistedNationalID runs 4020, 4021, 4022.
        /// </summary>
        public enum BlacklistedNationalID
        {
            NotFound = 4020,
            IDBlacklisted,
            NationalIdBlacklisted
        }

        public enum CareerVacancy
        {
            CareerVacancyNoFound = 4040
        }

        /// <summary>
        /// Client has explicit values 4060 and 4061, then 4400, 4401, 4403, 4404 and 4405, with
        /// 4402 unused. Every member from InvalidMsisdn to AccountNotFound is implicit, running
        /// 4406 to 4463, so several fields at the top depend on this order.
        /// </summary>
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
            ClientNationalityNotFound,
            ClientIdRequired,
            ClientProfileNotFound,
            MSISDNCouldNotBeEmpty,
            NationalityRequired,
            WrongHeader,
            Client_InvalidId,
            AccountNotFound
        }

        /// <summary>
        /// From Country down to ThirdPartyError, each enum starts at a multiple of twenty between
        /// 4080 and 4360 and sets its values explicitly. The one exception is Settings.MissingVAT.
        /// </summary>
        public enum Country
        {
            CountryNotFound = 4080,
            CountryNotUpdated = 4081,
            UpdateFailed = 4082
        }

        /// <summary>
        /// DeepLinking.UrlNullOrEmpty, at 4100, has the same number as
        /// Absher.INVALID_TRANSACTIONID.
        /// </summary>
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

        /// <summary>
        /// Mapping's 4200 and 4201 equal Activation's SimNumberAssignedErrorCode and
        /// AssignNumberErrorCode.
        /// </summary>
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

        /// <summary>
        /// Settings.MissingVAT has no value and follows NotFound, so it is 4283.
        /// </summary>
        public enum Settings
        {
            Settings_Does_Not_Exist = 4280,
            Settings_Id_Required = 4281,
            NotFound = 4282,
            MissingVAT
        }

        /// <summary>
        /// Tag.EmptyValue is 4300, the same as ActivationProcess.RequestRejected.
        /// </summary>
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

        /// <summary>
        /// ChangePaymentType starts at 23001 and counts up to YearAlreadyUsed at 23007.
        /// </summary>
        public enum ChangePaymentType
        {
            SANotEnough = 23001,
            CanNotBeSwitched,
            HasNextPayOnlineTransaction,
            HybridCantBeSwitched,
            MonthRequiredAfterActivation,
            SwitchToPostpaidSim,
            YearAlreadyUsed
        }

        /// <summary>
        /// FreeUnit_370001 holds 37001, not the digits in its name. FreeUnitAlreadyExist and
        /// FreeUnitNotFound follow at 37002 and 37003.
        /// </summary>
        public enum FreeUnit
        {
            FreeUnit_370001 = 37001,
            FreeUnitAlreadyExist,
            FreeUnitNotFound
        }

        /// <summary>
        /// GatwayAccess_909003 is 90901, and the five members after it run up to CarouselValidation
        /// at 90906.
        /// </summary>
        public enum GatwayAccess
        {
            GatwayAccess_909003 = 90901,
            AccessDenied,
            NoAccess,
            NOT_Allow_Access,
            BenefitValidation,
            CarouselValidation
        }

        /// <summary>
        /// Huawei is numbered explicitly from 230001 to 230107, leaving 230021 unused, with one
        /// implicit member at the end.
        /// </summary>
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
            /// <summary>
            /// This member takes its value from Huawei1211000163, which is declared further down at
            /// 230055; C# allows that inside one enum. The two names then share one value, so
            /// Enum.GetName and ToString return only one of them, and which one is not specified.
            /// </summary>
            Huawei_1211000163 = Huawei1211000163,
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
            /// <summary>
            /// From here the members are named after other numbers but valued 230052 to 230107 in
            /// order. This is the block the HuaweiNNNN fields at the top point at.
            /// </summary>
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
            Huawei_Transferee_Customer_Not_Found = 230106,
            Huawei_InvalidBenefitBalance = 230107,
            /// <summary>
            /// RecordNotFound has no value and so is 230108. A member added after it would be
            /// 230109.
            /// </summary>
            RecordNotFound
        }

        /// <summary>
        /// Offer sets 22001 to 22003. IsNotEligible, Primary_offer_not_found and
        /// SelectedPlanNotFound follow at 22004 to 22006.
        /// </summary>
        public enum Offer
        {
            AvailablePrimaryOfferingNotExist = 22001,
            NotFound = 22002,
            Service_NumberHasNoPrimaryOffer = 22003,
            IsNotEligible,
            Primary_offer_not_found,
            SelectedPlanNotFound
        }

        /// <summary>
        /// Plan sets 21001 to 21003, and the eighteen members after them are implicit, running
        /// 21004 to 21021. Similar names such as PlanNotFound, Plan_Not_Found and
        /// PRIMARY_PLAN_NOT_FOUND are separate values.
        /// </summary>
        public enum Plan
        {
            PlanDoesntExist = 21001,
            Plan_Id_NotFound = 21002,
            PlansNotFound = 21003,
            NotFound,
            MissingPlanId_Payment,
            PlanNotFound,
            TagIdRequired,
            TagNotFound,
            InvalidCategory,
            InvalidCategoryId,
            PlanAlreadyExists,
            NewUserPlanNotAllowed,
            Plan_Not_Found,
            Selected_plan_doesnt_match_the_simtype,
            CannotCreateOrderWithoutSubscriptionPlan,
            OldPlanStoreError,
            PlanPackageNotMatch,
            SIMTypeMisMatch,
            PrimaryPlanNotFound,
            PRIMARY_PLAN_NOT_FOUND,
            TagNotMatchedWithPlan
        }

        /// <summary>
        /// In PrireNo, Junior_960003 is 96001 and InvalidRequestBodyWithNotFound is 96002.
        /// </summary>
        public enum PrireNo
        {
            Junior_960003 = 96001,
            InvalidRequestBodyWithNotFound
        }

        public enum SupplementaryOffering
        {
            NotFound = 22501,
            OfferingIdNonExisting
        }

        /// <summary>
        /// Every HuaweiBss member is numbered explicitly, from 240001 to 240024 without gaps.
        /// </summary>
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

        public enum DToneFlat
        {
            DTone360001 = 360001,
            DTone360003 = 360003
        }

        /// <summary>
        /// GeneralFlat jumps from 10716 to 99999 and then counts on implicitly up to 100003.
        /// </summary>
        public enum GeneralFlat
        {
            General10716 = 10716,
            General99999 = 99999,
            General_SystemError,
            INT_NoPlanDetails,
            MSISDN_MissingInDB,
            ValueAdded_UpdateFailed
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

        /// <summary>
        /// Absher reuses 4100, the number of DeepLinking.UrlNullOrEmpty.
        /// </summary>
        public enum Absher
        {
            INVALID_TRANSACTIONID = 4100
        }

        /// <summary>
        /// Activation sets 4200 to 4203 and counts on implicitly up to ActivationSuspended at 4211.
        /// For example, SimNotAvailable works out to 4207.
        /// </summary>
        public enum Activation
        {
            SimNumberAssignedErrorCode = 4200,
            AssignNumberErrorCode = 4201,
            ServiceFeesDeductionErrorCode = 4202,
            OrderStatusUpdateErrorCode = 4203,
            ActivationDisabled,
            ActivationServicesAreTemporarilyUnavailable,
            Activation_is_disabled,
            SimNotAvailable,
            SimRedundant,
            iccid_mustbe_sent_if_empty_in_primary_order,
            invalid_iccid_count,
            ActivationSuspended
        }

        /// <summary>
        /// ActivationProcess.RequestRejected, at 4300, shares its number with Tag.EmptyValue.
        /// </summary>
        public enum ActivationProcess
        {
            RequestRejected = 4300
        }

        /// <summary>
        /// Order has two runs. The first goes from INVALID_ORDER_ID at 4600 to HasActiveOrder at
        /// 4616. The second sets 320001 and 320002 explicitly, and the members after them take
        /// 320003 to 320011.
        /// </summary>
        public enum Order
        {
            INVALID_ORDER_ID = 4600,
            MSISDN_Has_Not_Been_Verified,
            InvalidOrderType,
            Invalid_Order_Type,
            OrderNotFound,
            OrderIsNotCorrect,
            InavlidOrderId,
            NoOfSimsNotValid,
            ItemNameNotFound,
            OrderIdOrClientIdRequired,
            TimeSlotFormatFailed,
            YouHaveReachedTheMaximumAllowedSIM,
            OneSimOrderPerAccount,
            EXTRA_SIM_SIM_COUNT_NOT_FOUND,
            EXTRA_SIM_EXCEED_COUNT_LIMIT,
            ExistingOrder,
            HasActiveOrder,
            Order320001 = 320001,
            Order320002 = 320002,
            ActivationTooSoon,
            NotFound,
            NotPaid,
            PaymentPending,
            EsimReplacementNotAllowedDueToNewOfferingIsNotAvailable,
            NotReadyForActivation,
            PaymentNotCleared,
            RecentActivationAttempted,
            JuniorMax
        }

        /// <summary>
        /// Ding is numbered explicitly from 4800 to 4807.
        /// </summary>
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

        /// <summary>
        /// DTone is numbered explicitly from 4900 to 4915 and is separate from DToneFlat.
        /// </summary>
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

        /// <summary>
        /// Semati is numbered explicitly from 5000 to 5032. Its member named General is always
        /// written Semati.General and yields "Semati.General", not a General enum identifier.
        /// </summary>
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
            Semati_UnPickedNumber_Error = 5028,
            UriMissed = 5029,
            BodyMissed = 5030,
            HostKnown = 5031,
            InMaintenanceModeForActivation = 5032
        }

        /// <summary>
        /// SematiActivationProcess is numbered explicitly from 5100 to 5120.
        /// </summary>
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

        /// <summary>
        /// Only AddressIDNotFound is given a value, 5200, so InvalidOrderAddress, the last member,
        /// is 5211.
        /// </summary>
        public enum ClientAddress
        {
            AddressIDNotFound = 5200,
            DuplicatedName,
            EmptyName,
            FailedToCreate,
            FailedToUpdate,
            InvalidAddressLine1,
            InvalidAddressLine2,
            InvalidCity,
            InvalidName,
            InvalidProvince,
            InvalidZipcode,
            InvalidOrderAddress
        }

        /// <summary>
        /// SecondaryLine counts from 5900 up to SecondaryLineNotActive at 5907.
        /// </summary>
        public enum SecondaryLine
        {
            SecondaryLineNotFound = 5900,
            SecondaryLineNotOwned,
            SecondaryLineMaxLimitReached,
            SecondaryLineDuplicate,
            SecondaryLineSecondaryMsisdnMaxLimitReached,
            SecondaryLineSameAsPrimaryMSISDN,
            SecondaryLineInvalidLine,
            SecondaryLineNotActive
        }

        /// <summary>
        /// Interests is explicit: 5300 to 5303, then InterestNotFound at 5305, with nothing at
        /// 5304. Its first member is what the Interest const at the top holds.
        /// </summary>
        public enum Interests
        {
            Interest = 5300,
            InterestDuplicatedName = 5301,
            InterestImagesRequired = 5302,
            InterestNameRequired = 5303,
            InterestNotFound = 5305
        }

        public enum SimCard
        {
            SimCardInfo = 5400
        }

        public enum Email
        {
            Email_470002 = 470002
        }

        /// <summary>
        /// RechargeDenomination sets 6000 to 6004, and ErrorQueryCustomer follows at 6005.
        /// </summary>
        public enum RechargeDenomination
        {
            DenominationNotFound = 6000,
            InvalidSearchParams = 6001,
            RechargeDenominationNotFound = 6002,
            INVALID_MSISDN = 6003,
            INVALID_TOPUPPLAN = 6004,
            ErrorQueryCustomer
        }

        /// <summary>
        /// RefundRequest01 is 6100. PromissoryNote's first member is 6101, the next number but in
        /// another enum.
        /// </summary>
        public enum RefundRequest
        {
            RefundRequest01 = 6100
        }

        /// <summary>
        /// Payment is explicit from 6200 to 6225. NotFound and PaymentNotFound follow at 6226 and
        /// 6227, apart from Not_Found (6209) and PaymentNotExist (6211).
        /// </summary>
        public enum Payment
        {
            AlreadySuccessPayment = 6200,
            ClientMessageNotFound = 6201,
            FailedToRefund = 6202,
            HyperPayPaymentNotFoundError = 6203,
            InvalidRecurringDateRangeDefinition = 6204,
            InvalidRecurringPaymentAmount = 6205,
            MaximumPaymentCharLength = 6206,
            MerchantReferrence_Missing = 6207,
            MonthlyDateNull = 6208,
            Not_Found = 6209,
            PaymentClientMismatch = 6210,
            PaymentNotExist = 6211,
            PrimaryPlanDoesNotSupportRecurringPayment = 6212,
            RecurringPaymentCanNotHaveDuplicateNames = 6213,
            RecurringPaymentCanNotHaveEmptyName = 6214,
            RecurringPaymentGotCancelled = 6215,
            RecurringPaymentIsAlreadyRegistered = 6216,
            RecurringPaymentMustHaveStartAndEndDate = 6217,
            RecurringPaymentNoOutstandingInvoice = 6218,
            RecurringPaymentNotFound = 6219,
            RecurringPaymentNotFoundOrAlreadyExist = 6220,
            RecurringPaymentRecordFound = 6221,
            RecurringPaymentRecordFoundCompleted = 6222,
            Signature_Mismatch = 6223,
            TooManyActiveRecurringPayments = 6224,
            UnableToRegisterOnMSISDN = 6225,
            NotFound,
            PaymentNotFound
        }

        /// <summary>
        /// HyperPay is numbered explicitly from 6300 to 6314 without gaps.
        /// </summary>
        public enum HyperPay
        {
            EmptyTransactionMessage = 6300,
            ExceedTransactions = 6301,
            FailedToCheckout = 6302,
            FreeOrder = 6303,
            HyperPayFailedCheckout = 6304,
            HyperpayGetStatusError = 6305,
            InsufficientFunds = 6306,
            InternalError = 6307,
            InternalError_106 = 6308,
            InvalidAuthTag = 6309,
            InvalidCardBrandSelectsForThisCountry = 6310,
            PaymentAmountNotCorrect = 6311,
            PaymentMethodNotEnabled = 6312,
            UnprocessableEntity = 6313,
            WrongAmount = 6314
        }

        /// <summary>
        /// ClientMSISDN sets two unrelated bases, 6400 and 61001. AddFailed follows the second and
        /// is 61002.
        /// </summary>
        public enum ClientMSISDN
        {
            ClientMSISDNNotFound = 6400,
            NotFound = 61001,
            AddFailed
        }

        /// <summary>
        /// Commitment counts from 6500 to 6503 and then sets Commitment560001 to 560001, the same
        /// value TroubleTicket560001 holds.
        /// </summary>
        public enum Commitment
        {
            ValueInvalid = 6500,
            CommitmentIdRequired,
            CommitmentNotFound,
            UpdateCommitmentFailed,
            Commitment560001 = 560001
        }

        /// <summary>
        /// PromoCode is numbered explicitly from 62001 to 62023 without gaps.
        /// </summary>
        public enum PromoCode
        {
            InvalidPrefix = 62001,
            BatchNotFound = 62002,
            BatchInactive = 62003,
            InvalidCodeCount = 62004,
            CodeCountExceedsLimit = 62005,
            InvalidUsageContext = 62006,
            MobilityNumberNotAllowed = 62007,
            CodeNotFound = 62008,
            CodeExpired = 62009,
            CodeAlreadyUsed = 62010,
            BatchPlanNotFound = 62011,
            PaymentTypeMismatch = 62012,
            PoolInactive = 62013,
            PoolExpired = 62014,
            PromoCodeNotValidForPlan = 62015,
            PoolUsageLimitReached = 62016,
            PoolCodeAlreadyUsedByUser = 62017,
            PoolNotFound = 62018,
            PoolCodeAlreadyExists = 62019,
            InvalidMaxUsageCount = 62020,
            InvalidDefaultDiscount = 62021,
            InvalidExpiryDate = 62022,
            PoolPlanNotFound = 62023
        }

        /// <summary>
        /// ReferralCode sets 63001 to 63006. ReferralCode_002 and ReferralCodeNotFound follow at
        /// 63007 and 63008.
        /// </summary>
        public enum ReferralCode
        {
            NumberNotEligible = 63001,
            Invalid = 63002,
            OfferNotEligible = 63003,
            LimitReached = 63004,
            NotGenerated = 63005,
            NotValidMSISDN = 63006,
            ReferralCode_002,
            ReferralCodeNotFound
        }

        /// <summary>
        /// AcquisitionPromoCode sets 64001 to 64005, and the five after it run 64006 to 64010. So
        /// AcquisitionPromoCode_012 is 64006 and AddPromoCodeLogFailed is 64008.
        /// </summary>
        public enum AcquisitionPromoCode
        {
            NotFound = 64001,
            NotApplicable = 64002,
            ExpirePromoCode = 64003,
            AlreadyRedeemed = 64004,
            WrongFile = 64005,
            AcquisitionPromoCode_012,
            AddPromoLog,
            AddPromoCodeLogFailed,
            PromoCodeUsedBefore,
            PromoCodeNotFound
        }

        /// <summary>
        /// Etisal is explicit from 530010 to 530013, just above EtisalFlat, whose implicit members
        /// end at 530008.
        /// </summary>
        public enum Etisal
        {
            InternalServerError = 530010,
            SameData = 530011,
            WrongMobileNumber = 530012,
            NotFound = 530013
        }

        public enum EtisalFlat
        {
            Etisal530001 = 530001,
            Etisal530002 = 530002,
            Etisal530003 = 530003,
            Etisal530005 = 530005,
            Client20004,
            Client20033,
            General10714
        }

        public enum TCC
        {
            TCC99100 = 99100,
            TCC99104 = 99104,
            TCC99105 = 99105,
            TCC99106 = 99106,
            TCC99108 = 99108,
            TCC99110 = 99110,
            TCC99111 = 99111,
            TCC99113 = 99113,
            TCC99141 = 99141,
            TCC99160 = 99160,
            TCC99161 = 99161,
            TCC99162 = 99162,
            TCC99169 = 99169
        }

        public enum TroubleTicket
        {
            TroubleTicket560001 = 560001
        }

        public enum SimReplacement
        {
            Huawei_ActivateSimReplacementError = 231001,
            Huawei_SIMInfoEmpty = 231002,
            Huawei_SIM_HAS_BEEN_SOLD = 231003,
            Huawei_SIM_PRODUCT_TYPE_NOT_MATCH = 231004
        }

        /// <summary>
        /// LineTempSuspension, LineTermination, ValueAdded, CarouselEntity and CallScreen each
        /// start at 610001, 620001, 630001, 640001 and 650001 respectively and count up explicitly.
        /// </summary>
        public enum LineTempSuspension
        {
            LinePlanDoseNotSupportTemporarySuspension = 610001,
            JuniorPlanDoesNotSupportTemporarySuspension = 610002,
            TemporarySuspensionDoesNotSupport = 610003,
            LineIsAlreadyCompletlySuspended = 610004,
            ClientNotBelongToPostPaid = 610005,
            LineReachedActivationLimitPerYear = 610006
        }

        public enum LineTermination
        {
            CannotCancelPhoneNumber = 620001,
            CannotCancelLawyePhoneNumber = 620002
        }

        public enum ValueAdded
        {
            ValueAddedDoesNotExist = 630001,
            UpdateValueAddedFailed = 630002,
            ValueAddedCreation = 630003
        }

        public enum CarouselEntity
        {
            InvalidImageId = 640001,
            CreateOnly = 640002,
            NotFound = 640003,
            ImageNotFound = 640004,
            ErrorUpdateCarouselEntity = 640005
        }

        public enum CallScreen
        {
            NumberAlreadyBlocked = 650001,
            BlockedNumberNotFound = 650002,
            CountryNotFound = 650003,
            MsisdnDoesNotMatch = 650004
        }

        /// <summary>
        /// SharedBenefitFlat sets only its first member, 380001, and the other thirteen follow in
        /// declaration order up to 380014. Inserting a member renumbers the fields at the top that
        /// point past it.
        /// </summary>
        public enum SharedBenefitFlat
        {
            SharedBenefitsDisabled = 380001,
            SharedBenefitInvalid,
            SharedBenefit_CreationFailed,
            SharedBenefit_DeleteFailed,
            SharedBenefit_DoesNotExist,
            SharedBenefit_IncorrectNumber,
            SharedBenefit_CanNotTransferForSamePhoneNumber,
            SharedBenefit_CanNotTransferForLegacyNumber,
            SharedBenefit_CanNotTransferForGuestPlan,
            SharedBenefit_NoExpiredPlan,
            SharedBenefit_NotfoundForOffering,
            SharedBenefit_Max5Lines,
            SharedBenefit_AlreadyShared,
            SharedBenefit_ArabicDigits
        }

        /// <summary>
        /// Benefit sets only 400001, and its 24 members run up to DeliveryAddressIsMissing at
        /// 400024.
        /// </summary>
        public enum Benefit
        {
            BenefitCanNotHaveGameTypeWithCampaignBenefitType = 400001,
            StartDateIsMissing,
            EndDateIsMissing,
            NameIsMissing,
            DescriptionIsMissing,
            DescriptionTeaserIsMissing,
            LocationIsMissing,
            BenefitEmailIsMissing,
            BenefitImagesRequired,
            InvalidBenefitID,
            BenefitDetailsView_BenefiNotExist,
            BenefitNotFound,
            Benefit_NotFound,
            Benefit_NotAvailable,
            Benefit_UserRedeemedBefore,
            Benefit_NoPositiveNumberUser,
            Benefit_AlreadyWinnerPicked,
            Benefit_NoRedeemedBenefits,
            Benefit_WinnerCountLargerThanParticipantCount,
            Benefit_UpdateTypeWithAvailableData,
            InvalidBenefitType,
            GameConfigurationIsMissing,
            AvailableQuantityIsMissing,
            DeliveryAddressIsMissing
        }

        /// <summary>
        /// WORBGames runs from 960001 up to InvalidJSON at 960005.
        /// </summary>
        public enum WORBGames
        {
            GameIsNotFound = 960001,
            InvalidPaymentConfiguration,
            ClientIsInactive,
            BenefitIsExpired,
            InvalidJSON
        }

        /// <summary>
        /// HeroPackage holds 29501 and 29502. PromoOffers, further down, uses 29701 to 29704.
        /// </summary>
        public enum HeroPackage
        {
            HeroPackageNotAddedYet = 29501,
            HeroPackageRequiredFields = 29502
        }

        public enum PromoOffers
        {
            PromoCodeNotValid = 29701,
            PromoCodeAlreadyUsed = 29702,
            PromoCodeAlreadyRedeemed = 29703,
            InvalidPromotion = 29704
        }

        /// <summary>
        /// PromissoryNote mixes 6101 with three much larger values: 990600, 990800 and 991000.
        /// </summary>
        public enum PromissoryNote
        {
            PreOrderPromissoryNoteStatusChanged = 6101,
            PromissoryNote600 = 990600,
            PromissoryNote800 = 990800,
            PromissoryNote1000 = 991000
        }

        public enum SalesApp
        {
            RequestFailed = 970001
        }

        public enum EContract
        {
            EContract_0001 = 980001,
            EContract_0002 = 980002,
            EContract_0003 = 980003,
            EContract_0004 = 980004,
            EContract_0006 = 980006,
            EContractNotFound = 980007
        }

        /// <summary>
        /// EsimInfo, Portability and Shop each hold a single explicit code: 995001, 996001 and
        /// 997001.
        /// </summary>
        public enum EsimInfo
        {
            MsisdnNotRegisteredForClient = 995001
        }

        public enum Portability
        {
            NoCurrentPortIn = 996001
        }

        public enum Shop
        {
            NoProductsOrderedInShop = 997001
        }
    }
}
