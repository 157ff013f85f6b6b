-- TorroRex database schema (MariaDB): every table a repository reads or writes.

CREATE TABLE IF NOT EXISTS `MeasureUnit` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `UnitCode` VARCHAR(50) NULL,
    `NameEN` VARCHAR(200) NULL,
    `NameAR` VARCHAR(200) NULL,
    `HuaweiUnitName` VARCHAR(200) NULL
);

CREATE TABLE IF NOT EXISTS `Client` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `PhoneNumber` VARCHAR(20) NULL,
    `Nationality` INT NOT NULL,
    `NationalityId` VARCHAR(20) NULL,
    `NationalityType` TINYINT UNSIGNED NULL,
    `Eligibility` INT NOT NULL
);

CREATE TABLE IF NOT EXISTS `MobileVerification` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `AddedDate` DATETIME NOT NULL,
    `NationalId` VARCHAR(20) NULL,
    `PhoneNumber` VARCHAR(20) NULL,
    `StatusCode` INT NULL,
    `StatusMessage` VARCHAR(500) NULL,
    `TransactionId` VARCHAR(100) NULL
);
