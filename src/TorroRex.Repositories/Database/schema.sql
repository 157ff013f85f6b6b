-- TorroRex database schema (MariaDB): every table a repository reads or writes.

CREATE TABLE IF NOT EXISTS `MeasureUnit` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `UnitCode` VARCHAR(50) NULL,
    `NameEN` VARCHAR(200) NULL,
    `NameAR` VARCHAR(200) NULL,
    `HuaweiUnitName` VARCHAR(200) NULL
);

-- Area C: content and catalogue
CREATE TABLE IF NOT EXISTS `FAQ` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `QuestionEN` TEXT NULL,
    `QuestionAR` TEXT NULL,
    `AnswerEN` TEXT NULL,
    `AnswerAR` TEXT NULL,
    `FAQTagId` INT NULL,
    `Status` TINYINT(1) NULL,
    `TopXIndicator` TINYINT(1) NULL
);
CREATE TABLE IF NOT EXISTS `FAQTag` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL
);
CREATE TABLE IF NOT EXISTS `Settings` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Key` INT NULL,
    `Value` TEXT NULL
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
    `AddedDate` DATETIME NULL,
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME NULL
);
CREATE TABLE IF NOT EXISTS `Operator` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `NameAR` TEXT NULL,
    `NameEN` TEXT NULL,
    `HuaweiId` TEXT NULL,
    `IsRoaming` TINYINT(1) NULL,
    `IsDeleted` TINYINT(1) NULL
);
CREATE TABLE IF NOT EXISTS `ThirdPartyError` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ThirdParty` TEXT NULL,
    `ErrorCode` TEXT NULL,
    `MessageEN` TEXT NULL,
    `MessageAR` TEXT NULL
);
CREATE TABLE IF NOT EXISTS `WebsiteMetadata` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Page` VARCHAR(200) NULL,
    `TitleEN` TEXT NULL,
    `TitleAR` TEXT NULL,
    `DescriptionEN` TEXT NULL,
    `DescriptionAR` TEXT NULL,
    `Keywords` TEXT NULL
);
CREATE TABLE IF NOT EXISTS `BlacklistedNationalID` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `NationalId` VARCHAR(200) NULL,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME NULL,
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME NULL
);
CREATE TABLE IF NOT EXISTS `Country` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `NameAR` TEXT NULL,
    `NameEN` TEXT NULL,
    `IsGCCCountry` TINYINT(1) NULL,
    `IsDeleted` TINYINT(1) NULL
);
CREATE TABLE IF NOT EXISTS `CountryCode` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Code` VARCHAR(200) NULL,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL
);
CREATE TABLE IF NOT EXISTS `ESimInstallationInstruction` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `TextEN` TEXT NULL,
    `TextAR` TEXT NULL,
    `DeviceType` INT NULL,
    `AddedBy` INT NULL,
    `AddedDate` DATETIME NULL,
    `ModifiedBy` INT NULL,
    `ModifiedDate` DATETIME NULL
);
CREATE TABLE IF NOT EXISTS `OutgoingLogEntry` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Url` TEXT NULL,
    `Method` TEXT NULL,
    `Request` TEXT NULL,
    `Response` TEXT NULL,
    `StatusCode` INT NULL,
    `CreationDate` DATETIME NULL
);
CREATE TABLE IF NOT EXISTS `SocialMediaLookup` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `NameEN` TEXT NULL,
    `NameAR` TEXT NULL,
    `Url` TEXT NULL,
    `IconUrl` TEXT NULL
);
CREATE TABLE IF NOT EXISTS `LineTerminationReason` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `ReasonEn` TEXT NULL,
    `ReasonAr` TEXT NULL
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
CREATE TABLE IF NOT EXISTS `PopUp` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `Key` VARCHAR(200) NULL,
    `TitleEN` TEXT NULL,
    `TitleAR` TEXT NULL,
    `DescriptionEN` TEXT NULL,
    `DescriptionAR` TEXT NULL,
    `IsActive` TINYINT(1) NULL
);
