-- TorroRex database schema (MariaDB): every table a repository reads or writes.

CREATE TABLE IF NOT EXISTS `AbsherTokenProcess` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NULL,
    `MSISDN` VARCHAR(500) NULL,
    `ICCID` VARCHAR(500) NULL,
    `ActionType` INT NOT NULL DEFAULT 0,
    `isExpired` TINYINT(1) NOT NULL DEFAULT 0,
    `PersonId` VARCHAR(500) NULL,
    `PersonType` INT NOT NULL DEFAULT 0,
    `ServiceName` VARCHAR(500) NULL,
    `OrderId` INT NULL,
    `AbsherToken` TEXT NULL,
    `TransactionId` VARCHAR(500) NULL,
    `BorderId` VARCHAR(500) NULL,
    `AbsherDeepLink` VARCHAR(500) NULL,
    `AbsherVerficationStatus` INT NOT NULL DEFAULT 0,
    `VerificatoinStatus` VARCHAR(500) NULL,
    `RequestStatus` VARCHAR(500) NULL,
    `AddedDate` DATETIME(6) NULL,
    `ModifiedDate` DATETIME(6) NULL,
    `CheckStatusDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `AdjustEventLog` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Event` VARCHAR(500) NULL,
    `ClientId` INT NOT NULL DEFAULT 0,
    `OrderId` INT NOT NULL DEFAULT 0,
    `Msisdn` VARCHAR(500) NULL,
    `Revenue` DECIMAL(18,4) NULL,
    `Parameters` VARCHAR(500) NULL,
    `DeviceType` INT NULL,
    `DeviceAdsId` VARCHAR(500) NULL,
    `DeviceId` VARCHAR(500) NULL,
    `IsDataResidency` TINYINT(1) NOT NULL DEFAULT 0,
    `IsPending` TINYINT(1) NOT NULL DEFAULT 0,
    `IsSubmitted` TINYINT(1) NOT NULL DEFAULT 0,
    `CreationDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `SubmissionDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `AppVersion` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `MinimumRequiredVersion` VARCHAR(500) NULL,
    `OperatingSystem` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `BlueIDsTickets` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `CreationDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `Email` VARCHAR(500) NULL,
    `Msisdn` VARCHAR(500) NULL,
    `gameId` INT NOT NULL DEFAULT 0,
    `Gender` VARCHAR(500) NULL,
    `IsConfirmed` TINYINT(1) NOT NULL DEFAULT 0,
    `NationalityId` VARCHAR(500) NULL,
    `Name` VARCHAR(500) NULL
);

CREATE TABLE IF NOT EXISTS `Client` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Guid` CHAR(36) NULL,
    `PhoneNumber` VARCHAR(500) NULL,
    `Email` VARCHAR(500) NULL,
    `FirstName` VARCHAR(500) NULL,
    `LastName` VARCHAR(500) NULL,
    `HuaweiCustomerId` VARCHAR(500) NULL,
    `PaymentType` VARCHAR(500) NULL,
    `IsNewPool` TINYINT(1) NOT NULL DEFAULT 0,
    `IsNewUser` TINYINT(1) NOT NULL DEFAULT 0,
    `SubscriptionDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `CommunicationEmail` VARCHAR(500) NULL,
    `Nationality` INT NOT NULL DEFAULT 0,
    `NationalityId` VARCHAR(500) NULL,
    `NationalityType` TINYINT UNSIGNED NULL,
    `Eligibility` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `DingInternationalTransfer` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL DEFAULT 0,
    `Msisdn` VARCHAR(500) NULL,
    `SkuCode` VARCHAR(500) NULL,
    `AccountNumber` VARCHAR(500) NULL,
    `SendValue` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `ReceiveValue` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `ReceiveCurrencyIso` VARCHAR(500) NULL,
    `DistributorRef` VARCHAR(500) NULL,
    `TransferRef` VARCHAR(500) NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `Refunded` TINYINT(1) NOT NULL DEFAULT 0,
    `CreationDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `MeasureUnit` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `UnitCode` VARCHAR(500) NULL,
    `NameEN` VARCHAR(500) NULL,
    `NameAR` VARCHAR(500) NULL,
    `HuaweiUnitName` VARCHAR(500) NULL
);

CREATE TABLE IF NOT EXISTS `MobileVerification` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `NationalId` VARCHAR(500) NULL,
    `PhoneNumber` VARCHAR(500) NULL,
    `StatusCode` INT NULL,
    `StatusMessage` TEXT NULL,
    `TransactionId` VARCHAR(500) NULL
);

CREATE TABLE IF NOT EXISTS `Nationality` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `SematiNationalityId` INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `OtoOrder` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `MSISDN` VARCHAR(500) NULL,
    `ICCID` VARCHAR(500) NULL
);

CREATE TABLE IF NOT EXISTS `SessionToken` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Token` TEXT NULL,
    `TokenType` INT NOT NULL DEFAULT 0,
    `UserId` INT NULL,
    `ClientId` INT NULL,
    `PhoneNumber` VARCHAR(500) NULL,
    `PrimaryClientId` INT NULL,
    `PrimaryMSISDN` VARCHAR(500) NULL,
    `GameConfigurationId` INT NULL,
    `Started` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `Expires` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
);

CREATE TABLE IF NOT EXISTS `Store` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `StoreTypeId` INT NOT NULL DEFAULT 0,
    `NameEN` VARCHAR(500) NULL,
    `NameAR` VARCHAR(500) NULL,
    `Latitude` VARCHAR(500) NULL,
    `Longitude` VARCHAR(500) NULL,
    `CountryEN` VARCHAR(500) NULL,
    `CountryAR` VARCHAR(500) NULL,
    `RegionEN` VARCHAR(500) NULL,
    `RegionAR` VARCHAR(500) NULL,
    `CityEN` VARCHAR(500) NULL,
    `CityAR` VARCHAR(500) NULL,
    `AddressEN` VARCHAR(500) NULL,
    `AddressAR` VARCHAR(500) NULL,
    `OperatingTimeEN` VARCHAR(500) NULL,
    `OperatingTimeAR` VARCHAR(500) NULL,
    `PhoneNumber` VARCHAR(500) NULL,
    `Email` VARCHAR(500) NULL,
    `PickupLocationCode` VARCHAR(500) NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `IsDeleted` TINYINT(1) NOT NULL DEFAULT 0,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL
);

CREATE TABLE IF NOT EXISTS `StoreType` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `EnglishName` VARCHAR(500) NULL,
    `ArabicName` VARCHAR(500) NULL,
    `Status` INT NOT NULL DEFAULT 0,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME(6) NULL
);
