-- TorroRex database schema (MariaDB): every table a repository reads or writes.

CREATE TABLE IF NOT EXISTS `AbsherTokenProcess` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NULL,
    `MSISDN` TEXT NULL,
    `ICCID` TEXT NULL,
    `ActionType` INT NOT NULL DEFAULT 0,
    `isExpired` TINYINT(1) NOT NULL DEFAULT 0,
    `PersonId` TEXT NULL,
    `PersonType` INT NOT NULL DEFAULT 0,
    `ServiceName` TEXT NULL,
    `OrderId` INT NULL,
    `AbsherToken` TEXT NULL,
    `TransactionId` TEXT NULL,
    `BorderId` TEXT NULL,
    `AbsherDeepLink` TEXT NULL,
    `AbsherVerficationStatus` INT NOT NULL DEFAULT 0,
    `VerificatoinStatus` TEXT NULL,
    `RequestStatus` TEXT NULL,
    `AddedDate` DATETIME(6) NULL,
    `ModifiedDate` DATETIME(6) NULL,
    `CheckStatusDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `AcquisitionPromoCode` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `PromoCode` TEXT NULL,
    `CreationDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ExpiryDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `DiscountPercentage` INT NOT NULL DEFAULT 0,
    `PaymentType` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `AcquisitionPromoCodeLog` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ClientId` INT NOT NULL DEFAULT 0,
    `Msisdn` TEXT NULL,
    `PromoCode` TEXT NULL,
    `OfferId` TEXT NULL,
    `Price` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `DiscountAmount` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `Status` INT NOT NULL DEFAULT 0,
    `Validity` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `OrderId` INT NOT NULL DEFAULT 0,
    `DiscountValidityMonths` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `AcquisitionPromoCodeOffers` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY
);

CREATE TABLE IF NOT EXISTS `ActivationTokenProcess` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NULL,
    `OrderId` INT NULL,
    `PersonalId` TEXT NULL,
    `TransactionId` TEXT NULL,
    `Random` TEXT NULL,
    `ServiceName` TEXT NULL,
    `MSISDN` TEXT NULL,
    `ICCIDS` TEXT NULL,
    `ActionType` INT NOT NULL DEFAULT 0,
    `IsExpired` TINYINT(1) NOT NULL DEFAULT 0,
    `SematiStatus` TEXT NULL,
    `SematiStatusCode` INT NOT NULL DEFAULT 0,
    `SematiToken` TEXT NULL,
    `ActivationStatus` INT NOT NULL DEFAULT 0,
    `ActivationErrorCode` TEXT NULL,
    `AddedDate` DATETIME(6) NULL,
    `CallBackDate` DATETIME(6) NULL,
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `AdjustEventLog` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Event` TEXT NULL,
    `ClientId` INT NOT NULL DEFAULT 0,
    `OrderId` INT NOT NULL DEFAULT 0,
    `Msisdn` TEXT NULL,
    `Revenue` DECIMAL(18,4) NULL,
    `Parameters` TEXT NULL,
    `DeviceType` INT NULL,
    `DeviceAdsId` TEXT NULL,
    `DeviceId` TEXT NULL,
    `IsDataResidency` TINYINT(1) NOT NULL DEFAULT 0,
    `IsPending` TINYINT(1) NOT NULL DEFAULT 0,
    `IsSubmitted` TINYINT(1) NOT NULL DEFAULT 0,
    `CreationDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `SubmissionDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `AppVersion` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `MinimumRequiredVersion` TEXT NULL,
    `OperatingSystem` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `AssignedPrimaryPlanTag` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `PlanId` INT NOT NULL DEFAULT 0,
    `TagId` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `AssignedSecondaryPlanTag` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `PlanId` INT NOT NULL DEFAULT 0,
    `TagId` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `Attachment` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `FileName` TEXT NULL,
    `Guid` CHAR(36) NULL,
    `Extension` TEXT NULL,
    `FileUrl` TEXT NULL,
    `Category` INT NOT NULL DEFAULT 0,
    `FileLanguage` INT NOT NULL DEFAULT 0,
    `Orientation` INT NULL,
    `UploadedFileType` INT NOT NULL DEFAULT 0,
    `ProductId` INT NULL,
    `EntertainmenteId` INT NULL,
    `InterestId` INT NULL,
    `PrimaryPlanId` INT NULL,
    `SecondaryPlanId` INT NULL,
    `PlanCategoryId` INT NULL,
    `CarouselEntityId` INT NULL,
    `HeroPackageId` INT NULL,
    `AddedBy` INT NULL,
    `BenefitId` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `BalanceTransfer` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `TransferorClientId` INT NOT NULL DEFAULT 0,
    `TransferorMsisdn` TEXT NULL,
    `TransfereeClientId` INT NULL,
    `TransfereeMsisdn` TEXT NULL,
    `Amount` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `Fees` DECIMAL(18,4) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `Benefit` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 0,
    `Type` INT NOT NULL DEFAULT 0,
    `Status` INT NOT NULL DEFAULT 0,
    `DescriptionEN` TEXT NULL,
    `DescriptionAR` TEXT NULL,
    `Price` DECIMAL(18,4) NULL,
    `IsLimitedToOneUser` TINYINT(1) NULL,
    `IsRandomWinnerSelection` TINYINT(1) NOT NULL DEFAULT 0,
    `StartDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `EndDate` DATETIME(6) NULL,
    `IsDeleted` TINYINT(1) NOT NULL DEFAULT 0,
    `GameConfigurationId` INT NULL,
    `DescriptionTeaserEN` TEXT NULL,
    `DescriptionTeaserAR` TEXT NULL,
    `LocationEN` TEXT NULL,
    `LocationAR` TEXT NULL,
    `EventDate` DATETIME(6) NULL,
    `AvailableQuantity` INT NULL,
    `Category` INT NOT NULL DEFAULT 0,
    `IsFeatured` TINYINT(1) NOT NULL DEFAULT 0,
    `IsShownToGuests` TINYINT(1) NOT NULL DEFAULT 0,
    `IsNotWorbBrirero` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `BenefitTag` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `BenefitId` INT NOT NULL DEFAULT 0,
    `TagId` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `BlacklistedNationalID` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `NationalId` TEXT NULL,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `BlueIDsTickets` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `CreationDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `Email` TEXT NULL,
    `Msisdn` TEXT NULL,
    `gameId` INT NOT NULL DEFAULT 0,
    `Gender` TEXT NULL,
    `IsConfirmed` TINYINT(1) NOT NULL DEFAULT 0,
    `NationalityId` TEXT NULL,
    `Name` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `CallScreen` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `CountryCode` TEXT NULL,
    `OfferingId` TEXT NULL,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `CallScreenDetails` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Msisdn` TEXT NULL,
    `BlockedNumber` TEXT NULL,
    `CountryCode` TEXT NULL,
    `IsBlockedPermanently` TINYINT(1) NOT NULL DEFAULT 0,
    `StartTime` TEXT NULL,
    `EndTime` TEXT NULL,
    `BlockedDays` TEXT NULL,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 0,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `CancelPlanSubscribtion` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `OfferingId` TEXT NULL,
    `CancelOfferingId` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `CareerVacancy` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `TitleEN` TEXT NULL,
    `TitleAR` TEXT NULL,
    `SubtitleEN` TEXT NULL,
    `SubtitleAR` TEXT NULL,
    `RequirementsTitleEN` TEXT NULL,
    `RequirementsTitleAR` TEXT NULL,
    `RequirementsDescriptionEN` TEXT NULL,
    `RequirementsDescriptionAR` TEXT NULL,
    `ResponsibilitiesTitleEN` TEXT NULL,
    `ResponsibilitiesTitleAR` TEXT NULL,
    `ResponsibilitiesDescriptionEN` TEXT NULL,
    `ResponsibilitiesDescriptionAR` TEXT NULL,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `CarouselEntity` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Type` INT NOT NULL DEFAULT 0,
    `TitleEn` TEXT NULL,
    `TitleAr` TEXT NULL,
    `ReferencedObjectId` INT NULL,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 0,
    `ImageIdEn` INT NOT NULL DEFAULT 0,
    `ImageIdAr` INT NOT NULL DEFAULT 0,
    `ImageUrlEn` TEXT NULL,
    `ImageUrlAr` TEXT NULL,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `ChangePaymentTypeHistory` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `PhoneNumber` TEXT NULL,
    `OldOfferingId` TEXT NULL,
    `NewOfferingId` TEXT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `ChangePlanEligibility` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `OfferingId` TEXT NULL,
    `NotEligibleOfferingId` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `Client` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `PhoneNumber` TEXT NULL,
    `Email` TEXT NULL,
    `FirstName` TEXT NULL,
    `LastName` TEXT NULL,
    `HuaweiCustomerId` TEXT NULL,
    `PaymentType` INT NOT NULL DEFAULT 0,
    `IsNewUser` TINYINT(1) NOT NULL DEFAULT 0,
    `SubscriptionDate` DATETIME(6) NULL,
    `CommunicationEmail` TEXT NULL,
    `Nationality` INT NOT NULL DEFAULT 0,
    `NationalityId` TEXT NULL,
    `NationalityType` TINYINT UNSIGNED NULL,
    `Eligibility` INT NOT NULL DEFAULT 0,
    `FirstNameAR` TEXT NULL,
    `LastNameAR` TEXT NULL,
    `Guid` CHAR(36) NULL,
    `IsNewPool` TINYINT(1) NULL,
    `HuaweiAccountId` TEXT NULL,
    `InterestsSelected` TINYINT(1) NOT NULL DEFAULT 0,
    `Status` INT NOT NULL DEFAULT 0,
    `SimType` INT NULL,
    `Password` TEXT NULL,
    `RegistrationDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `BirthDate` DATETIME(6) NULL,
    `Gender` INT NULL,
    `FatherName` TEXT NULL,
    `FatherNameAR` TEXT NULL,
    `GrandFatherName` TEXT NULL,
    `GrandFatherNameAR` TEXT NULL,
    `PasswordResetToken` TEXT NULL,
    `PasswordResetTokenExpiration` DATETIME(6) NULL,
    `Language` INT NOT NULL DEFAULT 0,
    `FailedAttempt` INT NOT NULL DEFAULT 0,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `ClientAddress` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `Name` TEXT NULL,
    `AddressType` TEXT NULL,
    `City` TEXT NULL,
    `Province` TEXT NULL,
    `Street` TEXT NULL,
    `AddressLine4` TEXT NULL,
    `PostCode` TEXT NULL,
    `IsDefault` TINYINT(1) NOT NULL DEFAULT 0,
    `IsNationalAddress` TINYINT(1) NOT NULL DEFAULT 0,
    `IsDeleted` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `ClientDeviceDetails` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NULL,
    `Token` TEXT NULL,
    `DeviceType` INT NOT NULL DEFAULT 0,
    `CurrentVersion` TEXT NULL,
    `IsDeleted` TINYINT(1) NOT NULL DEFAULT 0,
    `Language` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `ClientInterest` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `InterestId` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `ClientMsisdn` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `PhoneNumber` TEXT NULL,
    `SubscriberStatus` INT NOT NULL DEFAULT 0,
    `PaymentType` INT NOT NULL DEFAULT 0,
    `SimType` INT NULL,
    `referralcode` TEXT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `SimTypeBeforeReplacement` INT NULL
);

CREATE TABLE IF NOT EXISTS `ClientReferralCodeInfo` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Msisdn` TEXT NULL,
    `DiscountPercentage` INT NOT NULL DEFAULT 0,
    `DiscountOfferId` TEXT NULL,
    `PrimaryOfferingId` TEXT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ClientId` INT NOT NULL DEFAULT 0,
    `MsisdnId` INT NOT NULL DEFAULT 0,
    `PrimaryPlanId` INT NULL
);

CREATE TABLE IF NOT EXISTS `Commitment` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `IsFree` TINYINT(1) NOT NULL DEFAULT 0,
    `PlanId` INT NOT NULL DEFAULT 0,
    `NumberTier` INT NOT NULL DEFAULT 0,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL,
    `CommitmentId` TEXT NULL,
    `CommitmentPeriod` INT NOT NULL DEFAULT 0,
    `AdditionalFees` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `CommitmentDetails` TEXT NULL,
    `CommitmentDetailsAR` TEXT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `Country` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `NameAR` TEXT NULL,
    `NameEN` TEXT NULL,
    `IsGCCCountry` TINYINT(1) NOT NULL DEFAULT 0,
    `IsDeleted` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `CountryCode` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Code` TEXT NULL,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `CurrentClientPlan` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `MSISDN` TEXT NULL,
    `OfferingId` TEXT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedDate` DATETIME(6) NULL,
    `ExpiryDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `EffectiveDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `DeepLinkingLog` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `CreationDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ClientId` INT NOT NULL DEFAULT 0,
    `Msisdn` TEXT NULL,
    `URL` TEXT NULL,
    `Page` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `DeepLinkingUrl` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Page` TEXT NULL,
    `Url` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `DeliveryOrderDetails` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `OrderId` INT NOT NULL DEFAULT 0,
    `ShippingNotes` TEXT NULL,
    `DeliverySlotFrom` DATETIME(6) NULL,
    `DeliverySlotTo` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `DingInternationalTransfer` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `Msisdn` TEXT NULL,
    `SkuCode` TEXT NULL,
    `AccountNumber` TEXT NULL,
    `SendValue` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `ReceiveValue` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `ReceiveCurrencyIso` TEXT NULL,
    `DistributorRef` TEXT NULL,
    `TransferRef` TEXT NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `Refunded` TINYINT(1) NOT NULL DEFAULT 0,
    `CreationDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `DisposableDomain` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Domain` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `EContract` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ContractId` TEXT NULL,
    `ClientId` INT NOT NULL DEFAULT 0,
    `SelectedPlanId` INT NOT NULL DEFAULT 0,
    `SelectedPlanPrice` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `SelectedNumberCategory` INT NOT NULL DEFAULT 0,
    `SelectedCategoryPrice` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `SelectedMsisdn` TEXT NULL,
    `IsApproved` TINYINT(1) NOT NULL DEFAULT 0,
    `CreatedAt` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `AssociatedOrderId` INT NOT NULL DEFAULT 0,
    `ServerIP` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `ESimInstallationInstruction` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `TextEN` TEXT NULL,
    `TextAR` TEXT NULL,
    `DeviceType` INT NOT NULL DEFAULT 0,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `EarlyAccessCode` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `PhoneNumber` TEXT NULL,
    `Passcode` TEXT NULL,
    `ExpiryDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `RequestedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `Status` INT NOT NULL DEFAULT 0,
    `WasUsed` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `Entertainment` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL,
    `Price` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `ValidityPeriodAR` TEXT NULL,
    `ValidityPeriodEN` TEXT NULL,
    `DetailsAR` TEXT NULL,
    `DetailsEN` TEXT NULL,
    `SubscribeURL` TEXT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedDate` DATETIME(6) NULL,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 0,
    `ImageIdAr` INT NOT NULL DEFAULT 0,
    `ImageIdEn` INT NOT NULL DEFAULT 0,
    `DetailsImageIdAr` INT NOT NULL DEFAULT 0,
    `DetailsImageIdEn` INT NOT NULL DEFAULT 0,
    `HomeImageIdAr` INT NOT NULL DEFAULT 0,
    `HomeImageIdEn` INT NOT NULL DEFAULT 0,
    `ImageUrlAr` TEXT NULL,
    `ImageUrlEn` TEXT NULL,
    `DetailsImageUrlAr` TEXT NULL,
    `DetailsImageUrlEn` TEXT NULL,
    `HomeImageUrlAr` TEXT NULL,
    `HomeImageUrlEn` TEXT NULL,
    `EntertainmentType` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `ErrorLogEntry` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Device` INT NOT NULL DEFAULT 0,
    `UserName` TEXT NULL,
    `RequestUrl` TEXT NULL,
    `RequestParameters` TEXT NULL,
    `ExceptionType` INT NOT NULL DEFAULT 0,
    `ExceptionMessage` TEXT NULL,
    `StackTrace` TEXT NULL,
    `Timestamp` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `ExtraSimOtoOrder` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `OtoOrderId` INT NOT NULL DEFAULT 0,
    `SimType` INT NOT NULL DEFAULT 0,
    `Msisdn` TEXT NULL,
    `ICCID` TEXT NULL,
    `ExternalOrderId` TEXT NULL,
    `Price` DECIMAL(18,4) NULL,
    `ActivationStatus` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `FAQ` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `QuestionEN` TEXT NULL,
    `QuestionAR` TEXT NULL,
    `AnswerEN` TEXT NULL,
    `AnswerAR` TEXT NULL,
    `FAQTagId` INT NULL,
    `Status` TINYINT(1) NOT NULL DEFAULT 0,
    `TopXIndicator` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `FAQTag` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `FreeUnit` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `TypeId` TEXT NULL,
    `TypeName` TEXT NULL,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL,
    `MeasureUnitId` INT NULL,
    `Division` BIGINT NOT NULL DEFAULT 0,
    `IsUnlimited` TINYINT(1) NOT NULL DEFAULT 0,
    `IsUnlimitedExpirationDate` TINYINT(1) NOT NULL DEFAULT 0,
    `PrepaidOrder` INT NULL,
    `PostpaidOrder` INT NULL,
    `MBBOrder` INT NULL,
    `GuestOrder` INT NULL
);

CREATE TABLE IF NOT EXISTS `GameConfiguration` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Name` TEXT NULL,
    `Configuration` TEXT NULL,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `GamePayment` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `GameConfigurationId` INT NOT NULL DEFAULT 0,
    `Amount` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `Status` INT NOT NULL DEFAULT 0,
    `Message` TEXT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `HeroPackage` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `TitleEN` TEXT NULL,
    `TitleAR` TEXT NULL,
    `DescriptionEN` TEXT NULL,
    `DescriptionAR` TEXT NULL,
    `ButtonTitleEN` TEXT NULL,
    `ButtonTitleAR` TEXT NULL,
    `ImageIdEn` INT NOT NULL DEFAULT 0,
    `ImageIdAr` INT NOT NULL DEFAULT 0,
    `ImageUrlEn` TEXT NULL,
    `ImageUrlAr` TEXT NULL,
    `ButtonUrl` TEXT NULL,
    `Price` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `IsActive` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `Interest` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL,
    `ImageEN` TEXT NULL,
    `ImageAR` TEXT NULL,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `InternationalTransfer` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `TransactionId` BIGINT NOT NULL DEFAULT 0,
    `ExternalId` TEXT NULL,
    `ProductId` BIGINT NOT NULL DEFAULT 0,
    `MobileNumber` TEXT NULL,
    `Price` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `Status` INT NOT NULL DEFAULT 0,
    `ChargeStatus` INT NOT NULL DEFAULT 0,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `ItemPurchased` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `TransactionId` INT NOT NULL DEFAULT 0,
    `ItemName` TEXT NULL,
    `ItemNameAr` TEXT NULL,
    `Quantity` INT NOT NULL DEFAULT 0,
    `UnitPrice` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `TotalAmount` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `VAT` DECIMAL(18,4) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `JuniorBlueLog` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `JuniorMsisdn` TEXT NULL,
    `ParentMsisdn` TEXT NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `JuniorClienId` INT NOT NULL DEFAULT 0,
    `Step` INT NOT NULL DEFAULT 0,
    `OrderId` INT NULL,
    `ModifyDate` DATETIME(6) NULL,
    `CreationDate` DATETIME(6) NULL,
    `ParentClienId` INT NOT NULL DEFAULT 0,
    `NewOfferId` TEXT NULL,
    `OldOfferId` TEXT NULL,
    `SahredBenfitId` TEXT NULL,
    `SahredBenfitValue` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `LineTempSuspension` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `clientId` INT NOT NULL DEFAULT 0,
    `PhoneNumber` TEXT NULL,
    `OperateType` INT NOT NULL DEFAULT 0,
    `RequestDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `SuspensionDays` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `LineTermination` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `clientId` INT NOT NULL DEFAULT 0,
    `PhoneNumber` TEXT NULL,
    `Reason` INT NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `TerminationType` INT NOT NULL DEFAULT 0,
    `RequestDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `LineTerminationReason` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ReasonEn` TEXT NULL,
    `ReasonAr` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `MeasureUnit` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `UnitCode` TEXT NULL,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL,
    `HuaweiUnitName` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `MobileVerification` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `NationalId` TEXT NULL,
    `PhoneNumber` TEXT NULL,
    `StatusCode` INT NULL,
    `StatusMessage` TEXT NULL,
    `TransactionId` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `Nationality` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL,
    `SematiNationalityId` INT NOT NULL DEFAULT 0,
    `ArabicName` TEXT NULL,
    `EnglishName` TEXT NULL,
    `CodeHuawei` INT NOT NULL DEFAULT 0
);

-- The default nationality (Semati's 113), which a sign-up without a nationality takes; its Huawei code, by which activation finds it, is its id.
INSERT IGNORE INTO `Nationality` (`Id`, `NameEN`, `NameAR`, `SematiNationalityId`, `CodeHuawei`) VALUES (1, 'Saudi Arabia', 'السعودية', 113, 1);

CREATE TABLE IF NOT EXISTS `Notification` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `Token` TEXT NULL,
    `Purpose` INT NOT NULL DEFAULT 0,
    `Title` TEXT NULL,
    `Body` TEXT NULL,
    `MessageId` TEXT NULL,
    `Error` TEXT NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `BenefitId` INT NULL,
    `Created` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `NumberCategoryMapping` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 0,
    `AmountBeforeDiscount` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `Price` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `Category` INT NOT NULL DEFAULT 0,
    `DisplayNameEN` TEXT NULL,
    `DisplayNameAR` TEXT NULL,
    `OldPrice` DECIMAL(18,4) NULL,
    `HasDiscount` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `OTPCode` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `PhoneNumber` TEXT NULL,
    `Email` TEXT NULL,
    `ConfirmationCode` TEXT NULL,
    `Type` INT NOT NULL DEFAULT 0,
    `RetryCount` INT NOT NULL DEFAULT 0,
    `AddedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `Offer` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `TitleEN` TEXT NULL,
    `TitleAR` TEXT NULL,
    `DescriptionEN` TEXT NULL,
    `DescriptionAR` TEXT NULL,
    `ContentEN` TEXT NULL,
    `ContentAR` TEXT NULL,
    `ActiveStatus` TINYINT(1) NOT NULL DEFAULT 0,
    `TeaserImageId` INT NOT NULL DEFAULT 0,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `OffersPromoLog` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ClientId` INT NOT NULL DEFAULT 0,
    `ClientMsisdn` TEXT NULL,
    `PromoCode` TEXT NULL,
    `Price` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `DiscountPercentage` DECIMAL(18,4) NULL,
    `SecondaryOfferingId` TEXT NULL,
    `PrimaryOfferingId` TEXT NULL,
    `ToBeDeletedSecondaryOfferId` TEXT NULL,
    `DiscountedOfferId` TEXT NULL,
    `Validity` INT NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `PromotionId` INT NOT NULL DEFAULT 0,
    `Name` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `Operator` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `NameAR` TEXT NULL,
    `NameEN` TEXT NULL,
    `HuaweiId` TEXT NULL,
    `IsRoaming` TINYINT(1) NOT NULL DEFAULT 0,
    `IsDeleted` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `OtoOrder` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `MSISDN` TEXT NULL,
    `ICCID` TEXT NULL,
    `OtoOrderId` TEXT NULL,
    `PaymentStatus` INT NULL,
    `SelectedPlanId` INT NULL,
    `ClientId` INT NOT NULL DEFAULT 0,
    `Type` INT NOT NULL DEFAULT 0,
    `SimType` INT NOT NULL DEFAULT 0,
    `BoughtItemName` TEXT NULL,
    `SimReplacementActivationStatus` INT NULL,
    `NumberTier` INT NOT NULL DEFAULT 0,
    `SecondaryPlanId` INT NULL,
    `DeliveryType` INT NOT NULL DEFAULT 0,
    `ExtraSimCount` INT NOT NULL DEFAULT 0,
    `Status` INT NOT NULL DEFAULT 0,
    `ClientAddressId` INT NULL,
    `StoreId` INT NULL,
    `Email` TEXT NULL,
    `Note` TEXT NULL,
    `IndividualCheckComplete` TINYINT(1) NOT NULL DEFAULT 0,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ActivationDateTime` DATETIME(6) NULL,
    `ESimEmail` TEXT NULL,
    `LastActivationDate` DATETIME(6) NULL,
    `NationalityAr` TEXT NULL,
    `NationalityEn` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `OutgoingLogEntry` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `RequestUrl` TEXT NULL,
    `Request` TEXT NULL,
    `Response` TEXT NULL,
    `ThirdParty` TEXT NULL,
    `EndPoint` TEXT NULL,
    `Url` TEXT NULL,
    `Method` TEXT NULL,
    `StatusCode` INT NULL,
    `CreationDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `IsFail` TINYINT(1) NULL
);

CREATE TABLE IF NOT EXISTS `Payment` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `Email` TEXT NULL,
    `Msisdn` TEXT NULL,
    `CreatedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedDate` DATETIME(6) NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `MerchantReference` TEXT NULL,
    `AssociatedOrderId` TEXT NULL,
    `Amount` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `PaymentMethod` INT NOT NULL DEFAULT 0,
    `PaymentSystemType` INT NOT NULL DEFAULT 0,
    `EntityType` INT NOT NULL DEFAULT 0,
    `CheckoutId` TEXT NULL,
    `PaymentId` TEXT NULL,
    `JobId` TEXT NULL,
    `CheckStatusTrialCount` INT NOT NULL DEFAULT 0,
    `RequestStatus` TEXT NULL,
    `RequestMessage` TEXT NULL,
    `TransactionStatus` TEXT NULL,
    `TransactionMessage` TEXT NULL,
    `ParentPaymentId` INT NULL,
    `PaymentFlowStatus` INT NOT NULL DEFAULT 0,
    `RecurringPaymentId` INT NULL
);

CREATE TABLE IF NOT EXISTS `PickedMsisdnLog` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `Msisdn` TEXT NULL,
    `NumberTier` INT NOT NULL DEFAULT 0,
    `IsPick` TINYINT(1) NOT NULL DEFAULT 0,
    `CreatedBy` TEXT NULL,
    `CreatedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedDate` DATETIME(6) NULL,
    `HashValue` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `PlanCategory` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL,
    `ImageIdEN` INT NULL,
    `ImageIdAR` INT NULL,
    `ImageUrlEN` TEXT NULL,
    `ImageUrlAR` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `PlanCategoryTag` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `TagId` INT NOT NULL DEFAULT 0,
    `CategoryId` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `PlanReplacement` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `OldOfferingId` TEXT NULL,
    `NewOfferingId` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `PlanTag` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL,
    `PlanType` INT NOT NULL DEFAULT 0,
    `IsPackage` TINYINT(1) NOT NULL DEFAULT 0,
    `Sorting` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `PopUp` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Key` TEXT NULL,
    `TitleEN` TEXT NULL,
    `TitleAR` TEXT NULL,
    `DescriptionEN` TEXT NULL,
    `DescriptionAR` TEXT NULL,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `PortInRequest` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `CurrentOperatorId` INT NOT NULL DEFAULT 0,
    `MSISDN` TEXT NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `MNPStatus` INT NULL,
    `RequestedAt` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `AssociatedOrderId` INT NULL
);

CREATE TABLE IF NOT EXISTS `PostpondedCreditLimit` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Msisdn` TEXT NULL,
    `NewCreditLimit` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `Status` INT NOT NULL DEFAULT 0,
    `ReadyDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ClientId` INT NOT NULL DEFAULT 0,
    `OldOfferingId` TEXT NULL,
    `NewOfferingId` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `PrimaryPlan` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `OfferingId` TEXT NULL,
    `PaymentType` INT NOT NULL DEFAULT 0,
    `IsHybrid` TINYINT(1) NOT NULL DEFAULT 0,
    `DisplayNameAR` TEXT NULL,
    `DisplayNameEN` TEXT NULL,
    `MonthlyValidity` TEXT NULL,
    `ValidityPeriodTextAR` TEXT NULL,
    `ValidityPeriodTextEN` TEXT NULL,
    `ValidityPeriod` INT NULL,
    `Price` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `DefaultVanityLevel` INT NOT NULL DEFAULT 0,
    `IsNewUserPlan` TINYINT(1) NOT NULL DEFAULT 0,
    `SendInitialBalance` TINYINT(1) NOT NULL DEFAULT 0,
    `CreditLimit` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `IsBlue` TINYINT(1) NOT NULL DEFAULT 0,
    `AllowedJuniorCount` INT NOT NULL DEFAULT 0,
    `IsJuniorPlan` TINYINT(1) NOT NULL DEFAULT 0,
    `IsDataPlan` TINYINT(1) NOT NULL DEFAULT 0,
    `IsMultiSimPlan` TINYINT(1) NOT NULL DEFAULT 0,
    `IsGuestPlan` TINYINT(1) NOT NULL DEFAULT 0,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL,
    `SecondaryPlanOfferingId` TEXT NULL,
    `SuppofferId` TEXT NULL,
    `HasUnlimitedData` TINYINT(1) NOT NULL DEFAULT 0,
    `HasESim` TINYINT(1) NOT NULL DEFAULT 0,
    `ESimPrice` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `IsRealHybrid` TINYINT(1) NOT NULL DEFAULT 0,
    `OfferingName` TEXT NULL,
    `OfferingStatus` INT NOT NULL DEFAULT 0,
    `ExpirationDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `IsActive` TINYINT(1) NOT NULL DEFAULT 0,
    `IsDeleted` TINYINT(1) NOT NULL DEFAULT 0,
    `IsResidentPlan` TINYINT(1) NOT NULL DEFAULT 0,
    `MainBenefitEN` TEXT NULL,
    `MainBenefitAR` TEXT NULL,
    `PlanDetailsEN` TEXT NULL,
    `PlanDetailsAR` TEXT NULL,
    `ImageUrlEN` TEXT NULL,
    `ImageUrlAR` TEXT NULL,
    `Sorting` INT NOT NULL DEFAULT 0,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL,
    `CRMOfferingId` INT NOT NULL DEFAULT 0,
    `FreeSimCount` INT NOT NULL DEFAULT 0,
    `PaidSimCount` INT NOT NULL DEFAULT 0,
    `ExtraSimPrice` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `IsZeroPackage` TINYINT(1) NOT NULL DEFAULT 0,
    `OldPrice` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `HasDiscount` TINYINT(1) NOT NULL DEFAULT 0,
    `DataAllEN` TEXT NULL,
    `DataAllAR` TEXT NULL,
    `DataSocialEN` TEXT NULL,
    `DataSocialAR` TEXT NULL,
    `VoiceOnNetEN` TEXT NULL,
    `VoiceOnNetAR` TEXT NULL,
    `VoiceOffNetEN` TEXT NULL,
    `VoiceOffNetAR` TEXT NULL,
    `SMSAmountEN` TEXT NULL,
    `SMSAmountAR` TEXT NULL,
    `GigaCoinsEN` TEXT NULL,
    `GigaCoinsAR` TEXT NULL,
    `VoiceInternationalEN` TEXT NULL,
    `VoiceInternationalAR` TEXT NULL,
    `MonthlyCost` DECIMAL(18,4) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `PrirenoCustomerLog` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `Msisdn` TEXT NULL,
    `ExternalId` BIGINT NOT NULL DEFAULT 0,
    `ActionType` INT NOT NULL DEFAULT 0,
    `RegisterType` INT NOT NULL DEFAULT 0,
    `NewOfferId` TEXT NULL,
    `OldOfferId` TEXT NULL,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 0,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `Product` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Name` TEXT NULL,
    `TitleEN` TEXT NULL,
    `TitleAR` TEXT NULL,
    `DescriptionEN` TEXT NULL,
    `DescriptionAR` TEXT NULL,
    `IsFeatured` TINYINT(1) NOT NULL DEFAULT 0,
    `Price` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `Barcode` TEXT NULL,
    `SKU` TEXT NULL,
    `CoverPhotoUrl` TEXT NULL,
    `IsDeleted` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `Purchase` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `OrderId` INT NOT NULL DEFAULT 0,
    `ProductId` INT NOT NULL DEFAULT 0,
    `Quantity` INT NOT NULL DEFAULT 0,
    `SubTotalPrice` DECIMAL(18,4) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `PromissoryNote` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `Status` INT NOT NULL DEFAULT 0,
    `ClientMsisdn` TEXT NULL,
    `OtoOrderId` TEXT NULL,
    `CommitmentId` INT NOT NULL DEFAULT 0,
    `MSISDN` TEXT NULL,
    `ReferenceId` TEXT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `PromoCode` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `BatchId` INT NOT NULL DEFAULT 0,
    `Code` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `PromoCodeBatch` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `BatchName` TEXT NULL,
    `Prefix` TEXT NULL,
    `UsageContext` INT NOT NULL DEFAULT 0,
    `CreationDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ExpiryDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `TotalCodesCount` INT NOT NULL DEFAULT 0,
    `DefaultDiscountPercentage` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `PaymentType` INT NULL,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 0,
    `CreatedBy` TEXT NULL,
    `DiscountValidityMonths` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `PromoCodeBatchPlan` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `BatchId` INT NOT NULL DEFAULT 0,
    `PlanOfferingId` TEXT NULL,
    `DiscountedOfferId` TEXT NULL,
    `ToBeDeletedSecondaryOfferId` TEXT NULL,
    `PlanType` INT NOT NULL DEFAULT 0,
    `DiscountPercentage` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `PromoCodePool` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `PoolName` TEXT NULL,
    `Code` TEXT NULL,
    `UsageContext` INT NOT NULL DEFAULT 0,
    `MaxUsageCount` INT NOT NULL DEFAULT 0,
    `CurrentUsageCount` INT NOT NULL DEFAULT 0,
    `DefaultDiscountPercentage` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `ValidPackagePrefix` TEXT NULL,
    `PaymentType` INT NULL,
    `CreationDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ExpiryDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `IsActive` TINYINT(1) NOT NULL DEFAULT 0,
    `CreatedBy` TEXT NULL,
    `DiscountValidityMonths` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `PromoCodePoolPlan` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `PoolId` INT NOT NULL DEFAULT 0,
    `OfferingId` TEXT NULL,
    `DiscountedOfferId` TEXT NULL,
    `ToBeDeletedSecondaryOfferId` TEXT NULL,
    `PlanType` INT NOT NULL DEFAULT 0,
    `DiscountPercentage` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `IsActive` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `Promotion` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Code` TEXT NULL,
    `Msisdn` TEXT NULL,
    `OfferingId` TEXT NULL,
    `SecondaryPlanId` INT NOT NULL DEFAULT 0,
    `DiscountedOfferId` TEXT NULL,
    `DiscountPercentage` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `Validity` INT NULL,
    `StartDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `EndDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `RechargeDenomination` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Denomination` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `ValidityEN` TEXT NULL,
    `ValidityAR` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `RecurringPayment` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Name` TEXT NULL,
    `Msisdn` TEXT NULL,
    `ClientId` INT NOT NULL DEFAULT 0,
    `CreatorId` INT NOT NULL DEFAULT 0,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `Email` TEXT NULL,
    `Amount` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `StartDate` DATETIME(6) NULL,
    `EndDate` DATETIME(6) NULL,
    `MonthlyDate` DATETIME(6) NULL,
    `ExpectedMonthlyDate` DATETIME(6) NULL,
    `LastApprovalDate` DATETIME(6) NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `IsEnabled` TINYINT(1) NOT NULL DEFAULT 0,
    `IsDeleted` TINYINT(1) NOT NULL DEFAULT 0,
    `AccountType` TEXT NULL,
    `OfferingId` TEXT NULL,
    `EntityType` INT NOT NULL DEFAULT 0,
    `InstrumentPaymentMethod` INT NOT NULL DEFAULT 0,
    `RegistrationId` TEXT NULL,
    `CardholderInitiatedTransactionID` TEXT NULL,
    `LastTransactionPaymentId` INT NULL
);

CREATE TABLE IF NOT EXISTS `RedeemedBenefit` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `BenefitId` INT NOT NULL DEFAULT 0,
    `PromoCode` TEXT NULL,
    `ClientId` INT NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `DeliveryAddress` TEXT NULL,
    `DeliveryState` INT NOT NULL DEFAULT 0,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `RedeemedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `ReferralCodeBonus` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `BonusAmount` DECIMAL(18,4) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `ReferralCodeLog` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ClientId` INT NOT NULL DEFAULT 0,
    `Msisdn` TEXT NULL,
    `RefferalCode` TEXT NULL,
    `OfferId` TEXT NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `OrderId` INT NOT NULL DEFAULT 0,
    `ReferredClientId` INT NULL,
    `ReferredClientMsisdn` TEXT NULL,
    `ReferredDiscountAmount` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `ReferredPrice` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `BonusBalance` DECIMAL(18,4) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `ReferralCodeOffers` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `PaymentType` INT NOT NULL DEFAULT 0,
    `IsDefault` TINYINT(1) NOT NULL DEFAULT 0,
    `OfferId` TEXT NULL,
    `DiscountPercentage` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `ReferralCodeTerms` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `TermsEn` TEXT NULL,
    `TermsAr` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `RefundRequest` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `Msisdn` TEXT NULL,
    `Amount` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `Reason` TEXT NULL,
    `IsValid` TINYINT(1) NOT NULL DEFAULT 0,
    `IsApproved` TINYINT(1) NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedDate` DATETIME(6) NULL,
    `ModifiedBy` INT NULL
);

CREATE TABLE IF NOT EXISTS `RetentionOfferSubscriptionLog` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `clientId` INT NOT NULL DEFAULT 0,
    `Msisdn` TEXT NULL,
    `SubscriptionDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `RetentionOfferId` TEXT NULL,
    `SegmentOfferId` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `RoamingDetails` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `RoamingTipsAR` TEXT NULL,
    `RoamingTipsEN` TEXT NULL,
    `TermsAndConditionsAR` TEXT NULL,
    `TermsAndConditionsEN` TEXT NULL,
    `AutoPaymentAR` TEXT NULL,
    `AutoPaymentEN` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `RoamingTariff` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `CountryId` INT NULL,
    `OperatorId` INT NULL,
    `CountryEN` TEXT NULL,
    `CountryAR` TEXT NULL,
    `OperatorEN` TEXT NULL,
    `OperatorAR` TEXT NULL,
    `ServiceEN` TEXT NULL,
    `ServiceAR` TEXT NULL,
    `PriceEN` TEXT NULL,
    `PriceAR` TEXT NULL,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `SecondaryLine` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `SecondaryMSISDN` TEXT NULL,
    `PrimaryClientId` INT NOT NULL DEFAULT 0,
    `SecondaryClientId` INT NOT NULL DEFAULT 0,
    `IsDefault` TINYINT(1) NOT NULL DEFAULT 0,
    `PrimaryClientMsisdnId` INT NOT NULL DEFAULT 0,
    `SecondaryClientMsisdnId` INT NOT NULL DEFAULT 0,
    `NickName` TEXT NULL,
    `IsDeleted` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `SecondaryPlan` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `OfferingName` TEXT NULL,
    `OfferingId` TEXT NULL,
    `PlanType` INT NOT NULL DEFAULT 0,
    `Price` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `OfferingStatus` INT NOT NULL DEFAULT 0,
    `ExpirationDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `IsActive` TINYINT(1) NOT NULL DEFAULT 0,
    `IsNew` TINYINT(1) NOT NULL DEFAULT 0,
    `NewEndDate` DATETIME(6) NULL,
    `ActivationStartDate` DATETIME(6) NULL,
    `MainBenefitEN` TEXT NULL,
    `MainBenefitAR` TEXT NULL,
    `AdditionalBenefitEN` TEXT NULL,
    `AdditionalBenefitAR` TEXT NULL,
    `Comment1EN` TEXT NULL,
    `Comment2EN` TEXT NULL,
    `Comment1AR` TEXT NULL,
    `Comment2AR` TEXT NULL,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ValidityPeriod` INT NULL,
    `ValidityPeriodType` INT NULL,
    `ImageIdEN` INT NULL,
    `ImageIdAR` INT NULL,
    `ImageUrlEN` TEXT NULL,
    `ImageUrlAR` TEXT NULL,
    `CountryId` INT NULL,
    `OperatorId` INT NULL,
    `DataAllEN` TEXT NULL,
    `DataAllAR` TEXT NULL,
    `DataSocialEN` TEXT NULL,
    `DataSocialAR` TEXT NULL,
    `VoiceOnNetEN` TEXT NULL,
    `VoiceOnNetAR` TEXT NULL,
    `VoiceOffNetEN` TEXT NULL,
    `VoiceOffNetAR` TEXT NULL,
    `SMSAmountEN` TEXT NULL,
    `SMSAmountAR` TEXT NULL,
    `GigaCoinsEN` TEXT NULL,
    `GigaCoinsAR` TEXT NULL,
    `VoiceInternationalEN` TEXT NULL,
    `VoiceInternationalAR` TEXT NULL,
    `PlanDetailsEN` TEXT NULL,
    `PlanDetailsAR` TEXT NULL,
    `TariffInformationAR` TEXT NULL,
    `TariffInformationEN` TEXT NULL,
    `RoamingCountriesAR` TEXT NULL,
    `RoamingCountriesEN` TEXT NULL,
    `AutoPaymentAR` TEXT NULL,
    `AutoPaymentEN` TEXT NULL,
    `ProductCardUrl` TEXT NULL,
    `MonthlyValidity` TEXT NULL,
    `DisplayNameAR` TEXT NULL,
    `DisplayNameEN` TEXT NULL,
    `ValidityPeriodTextAR` TEXT NULL,
    `ValidityPeriodTextEN` TEXT NULL,
    `HasDiscount` TINYINT(1) NOT NULL DEFAULT 0,
    `OldPrice` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `WithRouter` TINYINT(1) NOT NULL DEFAULT 0,
    `RouterImageId` INT NULL,
    `RouterImageUrl` TEXT NULL,
    `RouterSpecification` TEXT NULL,
    `PaymentType` INT NOT NULL DEFAULT 0,
    `IsGCCPlan` TINYINT(1) NOT NULL DEFAULT 0,
    `OptInCode` TEXT NULL,
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL,
    `IsDeleted` TINYINT(1) NOT NULL DEFAULT 0,
    `IsHilalPlan` TINYINT(1) NOT NULL DEFAULT 0,
    `SendInitialBalance` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `SecurityPIN` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `PIN` TEXT NULL,
    `LastTwoDigits` TEXT NULL,
    `RetryCount` INT NOT NULL DEFAULT 0,
    `IsLocked` TINYINT(1) NOT NULL DEFAULT 0,
    `LastLockDate` DATETIME(6) NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `SegmentRetentionOffer` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `SegmentOfferId` TEXT NULL,
    `RetentionOfferId` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `SematiToken` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Token` TEXT NULL,
    `TransactionId` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `ServiceType` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `TypeId` TEXT NULL,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL,
    `Category` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `SessionToken` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Token` TEXT NULL,
    `TokenType` INT NOT NULL DEFAULT 0,
    `UserId` INT NULL,
    `ClientId` INT NULL,
    `PhoneNumber` TEXT NULL,
    `PrimaryClientId` INT NULL,
    `PrimaryMSISDN` TEXT NULL,
    `GameConfigurationId` INT NULL,
    `Started` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `Expires` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `Settings` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Key` INT NOT NULL DEFAULT 0,
    `Value` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `SharedBenefits` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `OfferingId` TEXT NULL,
    `PlanName` TEXT NULL,
    `LocalMinutes` DOUBLE NOT NULL DEFAULT 0,
    `Data` DOUBLE NOT NULL DEFAULT 0,
    `SMS` DOUBLE NOT NULL DEFAULT 0,
    `SocialMedia` DOUBLE NOT NULL DEFAULT 0,
    `IsDeleted` TINYINT(1) NOT NULL DEFAULT 0,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `SharedBenefitsConfiguration` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `OfferingId` TEXT NULL,
    `SocialMedia` TEXT NULL,
    `Data` TEXT NULL,
    `LocalMinute` TEXT NULL,
    `SMS` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `SharedBenefitsHistory` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `BenefitType` INT NOT NULL DEFAULT 0,
    `SharedCount` INT NOT NULL DEFAULT 0,
    `TransfereeNickName` TEXT NULL,
    `TransfereeMsisdn` TEXT NULL,
    `OfferingId` TEXT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `SimCard` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ICCID` TEXT NULL,
    `MSISDN` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `SmsMessage` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Destination` TEXT NULL,
    `MessageBody` TEXT NULL,
    `Timestamp` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `SmsPhoneNumber` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `SerialNumber` TEXT NULL,
    `PhoneNumber` TEXT NULL,
    `Timestamp` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `Status` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `SocialMediaLookup` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL,
    `Url` TEXT NULL,
    `IconUrl` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `Store` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `StoreTypeId` INT NOT NULL DEFAULT 0,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL,
    `Latitude` TEXT NULL,
    `Longitude` TEXT NULL,
    `CountryEN` TEXT NULL,
    `CountryAR` TEXT NULL,
    `RegionEN` TEXT NULL,
    `RegionAR` TEXT NULL,
    `CityEN` TEXT NULL,
    `CityAR` TEXT NULL,
    `AddressEN` TEXT NULL,
    `AddressAR` TEXT NULL,
    `OperatingTimeEN` TEXT NULL,
    `OperatingTimeAR` TEXT NULL,
    `PhoneNumber` TEXT NULL,
    `Email` TEXT NULL,
    `PickupLocationCode` TEXT NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `IsDeleted` TINYINT(1) NOT NULL DEFAULT 0,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `StoreType` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `EnglishName` TEXT NULL,
    `ArabicName` TEXT NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `Tag` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL,
    `OrderPosition` INT NOT NULL DEFAULT 0,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `ThirdPartyAccessToken` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Category` INT NOT NULL DEFAULT 0,
    `Value` TEXT NULL,
    `ModifiedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `ThirdPartyError` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ThirdParty` TEXT NULL,
    `ErrorCode` TEXT NULL,
    `MessageEN` TEXT NULL,
    `MessageAR` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `TransactionHistory` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `PaymentId` INT NOT NULL DEFAULT 0,
    `InvoiceNumber` TEXT NULL,
    `InvoiceDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `TotalAmount` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `VATAmount` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `TotalAmountWithVat` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `FileName` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `TransactionHistoryView` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `PaymentId` INT NOT NULL DEFAULT 0,
    `InvoiceNumber` TEXT NULL,
    `InvoiceDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `TotalAmount` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `VATAmount` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `TotalAmountWithVat` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `FileName` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `TransferDenomination` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Denomination` DECIMAL(18,4) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `User` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Guid` CHAR(36) NULL,
    `Email` TEXT NULL,
    `FirstName` TEXT NULL,
    `LastName` TEXT NULL,
    `PhoneNumber` TEXT NULL,
    `Password` TEXT NULL,
    `PasswordResetToken` TEXT NULL,
    `PasswordResetTokenExpiration` DATETIME(6) NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `IsApiUser` TINYINT(1) NOT NULL DEFAULT 0,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `UserClaim` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `UserId` INT NOT NULL DEFAULT 0,
    `ClaimType` INT NOT NULL DEFAULT 0,
    `Value` TEXT NULL,
    `IsDeleted` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `ValueAddedServices` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ServiceType` INT NOT NULL DEFAULT 0,
    `InformationEn` TEXT NULL,
    `InformationAr` TEXT NULL,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `WebsiteMetadata` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Page` TEXT NULL,
    `TitleEN` TEXT NULL,
    `TitleAR` TEXT NULL,
    `DescriptionEN` TEXT NULL,
    `DescriptionAR` TEXT NULL,
    `Keywords` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `SmsMessagePart` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `WholeMessageId` INT NOT NULL DEFAULT 0,
    `MessageId` TEXT NULL,
    `Status` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `ClientDeviceDetails` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NULL,
    `Token` TEXT NULL,
    `DeviceType` INT NOT NULL DEFAULT 0,
    `CurrentVersion` TEXT NULL,
    `IsDeleted` TINYINT(1) NOT NULL DEFAULT 0,
    `Language` INT NOT NULL DEFAULT 0
);
