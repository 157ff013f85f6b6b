-- TorroRex database schema (MariaDB): every table a repository reads or writes.

CREATE TABLE IF NOT EXISTS `MeasureUnit` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `UnitCode` VARCHAR(50) NULL,
    `NameEN` VARCHAR(200) NULL,
    `NameAR` VARCHAR(200) NULL,
    `HuaweiUnitName` VARCHAR(200) NULL
);

CREATE TABLE IF NOT EXISTS `AppVersion` (
    `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `MinimumRequiredVersion` VARCHAR(50) NULL,
    `OperatingSystem` INT NOT NULL
);
