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
