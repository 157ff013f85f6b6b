-- TorroRex database schema (MariaDB): every table a repository reads or writes.

CREATE TABLE IF NOT EXISTS `MeasureUnit` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `UnitCode` VARCHAR(50) NULL,
    `NameEN` VARCHAR(200) NULL,
    `NameAR` VARCHAR(200) NULL,
    `HuaweiUnitName` VARCHAR(200) NULL
);

CREATE TABLE IF NOT EXISTS `OutgoingLogEntry` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `RequestUrl` VARCHAR(500) NULL,
    `Request` LONGTEXT NULL,
    `ThirdParty` VARCHAR(100) NULL,
    `Response` LONGTEXT NULL,
    `IsFail` TINYINT(1) NULL,
    `EndPoint` VARCHAR(500) NULL
);

CREATE TABLE IF NOT EXISTS `PlanTag` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY
);

CREATE TABLE IF NOT EXISTS `Client` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Email` VARCHAR(200) NULL,
    `CommunicationEmail` VARCHAR(200) NULL,
    `FirstName` VARCHAR(200) NULL,
    `FirstNameAR` VARCHAR(200) NULL,
    `LastName` VARCHAR(200) NULL,
    `LastNameAR` VARCHAR(200) NULL,
    `Guid` VARCHAR(64) NULL,
    `IsNewPool` TINYINT(1) NULL,
    `HuaweiAccountId` VARCHAR(64) NULL
);

CREATE TABLE IF NOT EXISTS `ClientMsisdn` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL,
    `PhoneNumber` VARCHAR(20) NULL
);

CREATE TABLE IF NOT EXISTS `PrimaryPlan` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `DefaultVanityLevel` INT NOT NULL DEFAULT 0,
    `OfferingId` VARCHAR(50) NULL,
    `PaymentType` INT NOT NULL DEFAULT 0,
    `IsNewUserPlan` TINYINT(1) NOT NULL DEFAULT 0,
    `IsHybrid` TINYINT(1) NOT NULL DEFAULT 0,
    `SendInitialBalance` TINYINT(1) NOT NULL DEFAULT 0,
    `CreditLimit` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `IsBlue` TINYINT(1) NOT NULL DEFAULT 0,
    `IsJuniorPlan` TINYINT(1) NOT NULL DEFAULT 0,
    `IsDataPlan` TINYINT(1) NOT NULL DEFAULT 0,
    `IsMultiSimPlan` TINYINT(1) NOT NULL DEFAULT 0,
    `IsGuestPlan` TINYINT(1) NOT NULL DEFAULT 0,
    `NameEN` VARCHAR(200) NULL,
    `NameAR` VARCHAR(200) NULL,
    `SecondaryPlanOfferingId` VARCHAR(50) NULL,
    `HasUnlimitedData` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `SecondaryPlan` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `OfferingId` VARCHAR(50) NULL,
    `OfferingName` VARCHAR(200) NULL,
    `Price` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `PlanType` INT NOT NULL DEFAULT 0,
    `SendInitialBalance` TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `PostpondedCreditLimit` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Msisdn` VARCHAR(20) NULL,
    `NewCreditLimit` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `Status` INT NOT NULL DEFAULT 0,
    `ReadyDate` DATETIME NOT NULL
);

CREATE TABLE IF NOT EXISTS `PickedMsisdnLog` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL,
    `Msisdn` VARCHAR(20) NULL,
    `NumberTier` INT NOT NULL DEFAULT 0,
    `IsPick` TINYINT(1) NOT NULL DEFAULT 0,
    `CreatedBy` VARCHAR(64) NULL,
    `CreatedDate` DATETIME NOT NULL,
    `ModifiedDate` DATETIME NULL
);

CREATE TABLE IF NOT EXISTS `OtoOrder` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `OtoOrderId` VARCHAR(64) NULL,
    `PaymentStatus` INT NULL,
    `SelectedPlanId` INT NULL
);

CREATE TABLE IF NOT EXISTS `JuniorBlueLog` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `JuniorMsisdn` VARCHAR(20) NULL,
    `ParentMsisdn` VARCHAR(20) NULL
);

CREATE TABLE IF NOT EXISTS `TransferDenomination` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Denomination` DECIMAL(18,4) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `BalanceTransfer` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `TransferorClientId` INT NOT NULL,
    `TransferorMsisdn` VARCHAR(20) NULL,
    `TransfereeClientId` INT NULL,
    `TransfereeMsisdn` VARCHAR(20) NULL,
    `Amount` DECIMAL(18,4) NOT NULL DEFAULT 0,
    `Fees` DECIMAL(18,4) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `SharedBenefitsHistory` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ClientId` INT NOT NULL,
    `BenefitType` INT NOT NULL DEFAULT 0,
    `SharedCount` INT NOT NULL DEFAULT 0,
    `TransfereeNickName` VARCHAR(200) NULL,
    `TransfereeMsisdn` VARCHAR(20) NULL,
    `OfferingId` VARCHAR(50) NULL
);

CREATE TABLE IF NOT EXISTS `ServiceType` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `TypeId` VARCHAR(20) NULL,
    `NameEN` VARCHAR(200) NULL,
    `NameAR` VARCHAR(200) NULL,
    `Category` INT NOT NULL DEFAULT 0
);
