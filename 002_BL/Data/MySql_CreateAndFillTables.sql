-- Media Server database, version 0.25, for MySQL / MariaDB.
-- DataBaseSupport.CreateDbTables runs this script as one command on the database named in the
-- connection string; it creates the tables the DAL uses and fills MainConfiguration.
-- Booleans are TINYINT(4) (DbContext.GetBool reads them as sbyte); table names are case-sensitive.

CREATE TABLE `MainConfiguration` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `Key` VARCHAR(50) NOT NULL,
  `Value` VARCHAR(255) NULL,
  `Encrypted` TINYINT(4) NOT NULL DEFAULT 0,
  PRIMARY KEY (`ID`),
  UNIQUE KEY `UX_MainConfiguration_Key` (`Key`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `Job` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `JobName` VARCHAR(80) NOT NULL,
  `Description` LONGTEXT NULL,
  `DefaultDestinationDirectory` LONGTEXT NULL,
  `Enabled` TINYINT(4) NOT NULL DEFAULT 0,
  `ChangeCount` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `Transformation` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `JobId` INT NOT NULL,
  `SequenceNumber` INT NOT NULL DEFAULT 0,
  `TransformationDefName` VARCHAR(50) NOT NULL,
  `TransformationName` VARCHAR(50) NOT NULL,
  `Description` LONGTEXT NULL,
  `AutoLink` TINYINT(4) NOT NULL DEFAULT 0,
  `DestinationDirectory` LONGTEXT NULL,
  `FileName` LONGTEXT NULL,
  `PollingInterval` DATETIME NULL,
  `DependentTransformationId` INT NULL,
  `AuthenticationEnabled` TINYINT(4) NOT NULL DEFAULT 0,
  `UserId` VARCHAR(255) NULL,
  `Password` VARCHAR(255) NULL,
  `CheckSourceTimestamp` TINYINT(4) NOT NULL DEFAULT 0,
  PRIMARY KEY (`ID`),
  KEY `IX_Transformation_JobId` (`JobId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `Source` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `TransformationId` INT NOT NULL,
  `SequenceNumber` INT NOT NULL DEFAULT 0,
  `SourceName` VARCHAR(255) NULL,
  `AutoLink` TINYINT(4) NOT NULL DEFAULT 0,
  `SourcePath` LONGTEXT NULL,
  `Esi` TINYINT(4) NOT NULL DEFAULT 0,
  `EsiXpath` LONGTEXT NULL,
  `EsiRegexp` LONGTEXT NULL,
  `EsiNaming` VARCHAR(255) NULL,
  `AuthenticationEnabled` TINYINT(4) NOT NULL DEFAULT 0,
  `UserId` VARCHAR(255) NULL,
  `PassWord` VARCHAR(255) NULL,
  `ProxyEnabled` TINYINT(4) NOT NULL DEFAULT 0,
  `ProxyAddress` VARCHAR(255) NULL,
  `ProxyPort` INT NULL,
  `ProxyAuthenticationEnabled` TINYINT(4) NOT NULL DEFAULT 0,
  `ProxyUserName` VARCHAR(255) NULL,
  `ProxyPassword` VARCHAR(255) NULL,
  `TimeoutSec` INT NOT NULL DEFAULT 0,
  `TimeoutError` TINYINT(4) NOT NULL DEFAULT 0,
  `LastFetched` DATETIME NULL,
  `Server` VARCHAR(255) NULL,
  `ServerPort` INT NULL,
  `Database` VARCHAR(255) NULL,
  `DatabasePassword` VARCHAR(255) NULL,
  `Workgroupfile` VARCHAR(255) NULL,
  `DatabaseType` VARCHAR(50) NULL,
  `TwitterAccountId` INT NULL,
  `Kind` VARCHAR(50) NULL,
  PRIMARY KEY (`ID`),
  KEY `IX_Source_TransformationId` (`TransformationId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `Filter` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `TransformationId` INT NOT NULL,
  `FilterDefName` VARCHAR(50) NOT NULL,
  `SequenceNumber` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`ID`),
  KEY `IX_Filter_TransformationId` (`TransformationId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `Property` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `FilterDefName` VARCHAR(50) NOT NULL,
  `PropertyDefName` VARCHAR(50) NOT NULL,
  `FilterId` INT NOT NULL,
  `PropertyValue` LONGTEXT NULL,
  PRIMARY KEY (`ID`),
  KEY `IX_Property_FilterId` (`FilterId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `PropertyDefault` (
  `FilterDefName` VARCHAR(50) NOT NULL,
  `PropertyDefName` VARCHAR(50) NOT NULL,
  `DefaultValue` LONGTEXT NULL,
  PRIMARY KEY (`FilterDefName`, `PropertyDefName`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `EventLog` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `DateTime` DATETIME NOT NULL,
  `Info` VARCHAR(255) NULL,
  `Data` LONGTEXT NULL,
  `Severity` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `ResultLog` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `TransformationID` INT NOT NULL,
  `DateTime` DATETIME NOT NULL,
  `Info` LONGTEXT NULL,
  `Severity` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`ID`),
  KEY `IX_ResultLog_TransformationID` (`TransformationID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `EmbeddedItem` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `JobId` INT NOT NULL,
  `SourceId` INT NOT NULL,
  `Item` LONGTEXT NOT NULL,
  `LastFetched` DATETIME NULL,
  PRIMARY KEY (`ID`),
  KEY `IX_EmbeddedItem_JobId` (`JobId`),
  KEY `IX_EmbeddedItem_SourceId` (`SourceId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `ExecutedItem` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `TransformationID` INT NOT NULL,
  `UniqueID` VARCHAR(255) NOT NULL,
  `ExecutionDate` DATETIME NOT NULL,
  PRIMARY KEY (`ID`),
  KEY `IX_ExecutedItem_TransformationID` (`TransformationID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `TwitterAccount` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `AccountName` VARCHAR(50) NOT NULL,
  `AccessToken` VARCHAR(255) NULL,
  `AccessTokenSecret` VARCHAR(255) NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- One row for every MainConfigKey. [COMMONAPPDATA] and [INSTALLPATH] are replaced by
-- BL.MainConfiguration.ReplaceSpecialFolders; a value marked Encrypted that starts with "np$" is
-- still plain text and is encrypted by BL.MainConfiguration.ReplaceUnencryptedValues.
INSERT INTO `MainConfiguration` (`Key`, `Value`, `Encrypted`) VALUES
  ('DatabaseVersion', '0.25', 0),
  ('CacheDirectory', '[COMMONAPPDATA]\\Cylerio\\Media Server\\Cache', 0),
  ('CacheExpiringTime', '1439999', 0),
  ('DisplayAuthenticationSettings', 'Y', 0),
  ('DisplayProxySettings', 'Y', 0),
  ('ExportDirectory', '[COMMONAPPDATA]\\Cylerio\\Media Server\\Export', 0),
  ('Filters', '[COMMONAPPDATA]\\Cylerio\\Media Server\\Filters', 0),
  ('JobChangeCount', '0', 0),
  ('JobChangePollingInterval', '10', 0),
  ('MaxLogSize', '-1', 0),
  ('PublicationDirectory', '[COMMONAPPDATA]\\Cylerio\\Media Server\\Publication', 0),
  ('SourceReadTimeOut', '30', 0),
  ('TwitterConsumerKey', '', 0),
  ('TwitterConsumerSecret', '', 0),
  ('ServiceConnectTimestamp', '0', 0),
  ('ConsumptionEnabled', 'Y', 0),
  ('ConsumptionKey', 'np$http://validation.example/license', 1),
  ('InternetCacheDirectory', 'C:\\Windows\\SysWOW64\\config\\systemprofile\\AppData\\Local\\Microsoft\\Windows\\INetCache\\IE', 0),
  ('FacebookUrl', 'https://connect-api.example/getPosts/', 0);
