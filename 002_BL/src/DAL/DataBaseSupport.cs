/*
 * Checks, upgrades and opens the application's database, and moves data between external databases
 * and XML. GetDbInfo reads a connection from the executable's configuration and opens it. It reads
 * the stored DatabaseVersion row and writes it back to prove write access. It then compares that
 * value with the required version and asks TryConvert, in check-only mode, whether an upgrade path
 * exists. TryConvert walks the version chain: each older step alters the schema, bumps
 * DatabaseVersion and re-reads the DbInfo so the next step's version test can match, while newer
 * steps are handed to converter objects. The static DbInfo property is shared state read by
 * CreateDbContext and CreateDbTables, so it must be set before those run; GetDataTable and
 * UpdateTableFromXml build their own connection strings from loose parameters.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Extensions;
using DTO;
using DTO.Enums;
using DatabaseType = DTO.Enums.DatabaseType;

namespace DAL {
    /// <summary>
    /// Hidden from COM callers even if the assembly is exposed to COM; being static, the class
    /// holds only process-wide state.
    /// </summary>
    [ComVisible(false)]
    public static class DataBaseSupport {
        /// <summary>
        /// The only version GetDbInfo treats as valid. It is compared with the stored
        /// DatabaseVersion ignoring case, so a database reporting 0.24 is marked invalid and then
        /// checked for a conversion path.
        /// </summary>
        private const string RequiredVersion = "0.25";

        /// <summary>
        /// Process-wide connection description. It stays null until assigned, and while it is null
        /// CreateDbContext falls back to DbContext's parameterless constructor.
        /// </summary>
        private static DbInfo _dbInfo;
        /// <summary>
        /// Plain get and set with no validation; assigning another DbInfo redirects every later
        /// CreateDbContext and CreateDbTables call.
        /// </summary>
        public static DbInfo DbInfo {
            get {
                return _dbInfo;
            }
            set {
                _dbInfo=value;
            }
        }

        /// <summary>
        /// With checkOnly true, only sets DbCanBeConverted when VersionFound equals a known older
        /// version, and changes nothing else. With checkOnly false it runs the upgrade chain. Each
        /// ConvertXXXToYYY method replaces dbInfo through ref with a fresh GetDbInfo result after
        /// success, so the next if sees the new version; e.g. a 0.11 database moves 0.11, 0.12,
        /// 0.13 and on up to 0.21 in one call. When a step fails, VersionFound keeps the old value
        /// and no later block matches.
        /// </summary>
        public static void TryConvert(bool checkOnly,ref DbInfo dbInfo) {
            if( dbInfo.VersionFound=="0.11") {
                if( checkOnly ) {
                    // Returning at the first match is enough here: the check only needs to know
                    // that some path starts at this version, not to walk it.
                    dbInfo.DbCanBeConverted=true;
                    return;
                }
                Convert011To012(ref dbInfo);
            }
            //check again - 0.11 -> 0.12 conversion automatically upgrades 0.12 -> 0.13
            if( dbInfo.VersionFound=="0.12") {
                if( checkOnly ) {
                    dbInfo.DbCanBeConverted=true;
                    return;
                }
                Convert012To013(ref dbInfo);
            }

            if( dbInfo.VersionFound=="0.13") {
                if( checkOnly ) {
                    dbInfo.DbCanBeConverted=true;
                    return;
                }
                Convert013To014(ref dbInfo);
            }

            if( dbInfo.VersionFound=="0.14") {
                if( checkOnly ) {
                    dbInfo.DbCanBeConverted=true;
                    return;
                }
                Convert014To015(ref dbInfo);
            }
            if( dbInfo.VersionFound=="0.15") {
                if( checkOnly ) {
                    dbInfo.DbCanBeConverted=true;
                    return;
                }
                Convert015To016(ref dbInfo);
            }
            if( dbInfo.VersionFound=="0.16") {
                if( checkOnly ) {
                    dbInfo.DbCanBeConverted=true;
                    return;
                }
                Convert016To017(ref dbInfo);
            }
            if( dbInfo.VersionFound=="0.17") {
                if( checkOnly ) {
                    dbInfo.DbCanBeConverted=true;
                    return;
                }
                Convert017To018(ref dbInfo);
            }
            if( dbInfo.VersionFound=="0.18") {
                if( checkOnly ) {
                    dbInfo.DbCanBeConverted=true;
                    return;
                }
                Convert018To019(ref dbInfo);
            }
            if( dbInfo.VersionFound=="0.19") {
                if( checkOnly ) {
                    dbInfo.DbCanBeConverted=true;
                    return;
                }
                Convert019To020(ref dbInfo);
            }
            if( dbInfo.VersionFound=="0.19") {
                if( checkOnly ) {
                    dbInfo.DbCanBeConverted=true;
                    return;
                }
                Convert019To020(ref dbInfo);
            }
            if( dbInfo.VersionFound=="0.20") {
                if( checkOnly ) {
                    dbInfo.DbCanBeConverted=true;
                    return;
                }
                Convert020To021(ref dbInfo);
            }

            // From 0.21 on, each step is a converter object. These tests don't change
            // VersionFound, so at most one of them matches and only one converter step runs per
            // call; e.g. 0.22 picks DbConvertor22To23, and after the re-check below the result
            // reports 0.23.
            DbConvertorBase convertor = null;

            if (dbInfo.VersionFound == "0.21") {
                // Unlike the earlier blocks there is no return here, but the following tests can't
                // match the same version, so the outcome is the same.
                if( checkOnly ) {
                    dbInfo.DbCanBeConverted=true;
                }
                else {
                    convertor=new DbConvertor21To22();
                }
            }
            if (dbInfo.VersionFound == "0.22") {
                if( checkOnly ) {
                    dbInfo.DbCanBeConverted=true;
                }
                else {
                    convertor=new DbConvertor22To23();
                }
            }
            if (dbInfo.VersionFound == "0.23") {
                if( checkOnly ) {
                    dbInfo.DbCanBeConverted=true;
                }
                else {
                    convertor=new DbConvertor23To24();
                }
            }
            if (dbInfo.VersionFound == "0.24") {
                if( checkOnly ) {
                    dbInfo.DbCanBeConverted=true;
                }
                else {
                    convertor=new DbConvertor24To25();
                }
            }

            // Convert returns a success flag, and only on success is the database re-read, which
            // refreshes VersionFound, DbValid and CheckResult. On failure no re-read happens, so
            // CheckResult is whatever the converter left.
            if (convertor != null && convertor.Convert(dbInfo)) {
                // re-check db after conversion.
                dbInfo=GetDbInfo(dbInfo.DatabaseType,dbInfo.ConnectionString);
            }

            // DbValid is true only after a re-read that found the required version. If the chain
            // stopped early, the message from the failing step is kept and given this prefix. In
            // check-only mode the message is left untouched.
            if (!checkOnly && !dbInfo.DbValid) {
                dbInfo.CheckResult="Conversion failed. Ask your system administrator for support. Checkresult: "+dbInfo.CheckResult;
            }
        }


        /// <summary>
        /// Pattern shared by the inline steps: for Access files, copy the database file to a unique
        /// temp name first. Then run the schema changes and the DatabaseVersion update on one
        /// DbContext, put the copy back over the original if anything throws, and delete the copy
        /// afterwards. Other database types get no backup, so a failure part-way leaves earlier
        /// statements applied. This step adds an EsiNaming column to Source.
        /// </summary>
        private static void Convert011To012(ref DbInfo dbInfo) {
            // Create a backup-file
            string backupFile="";
            if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                // The temp folder plus a new GUID gives a fresh name on each call. The extension
                // comes from the DataSource parsed by GetDbInfo, so an .mdb source gets an .mdb
                // backup.
                backupFile=Path.GetTempPath()+Guid.NewGuid().ToString()+Path.GetExtension(dbInfo.DataSource);
                try {
                    // Copies without overwrite, so an existing file at the target name would fail
                    // the copy; the GUID name is new each time.
                    File.Copy(dbInfo.DataSource,backupFile);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.11 to 0.12. Error creating backup-file: "+ex.Message;
                    // File.Delete does not throw for a missing file, so this only removes a
                    // partial copy if one was written.
                    File.Delete(backupFile);
                    // Only CheckResult changes, so VersionFound stays 0.11 and TryConvert's later
                    // version tests don't match.
                    return;
                }
            }

            // Alter database-tables
            using( DbContext dbContext=new DbContext(dbInfo.DatabaseType,dbInfo.ConnectionString) ) {
                try {
                    using( DbCommand command=dbContext.CreateDbCommand(
                        "ALTER TABLE Source "+
                         "    ADD EsiNaming varchar(255);"
                        ) ) {
                        command.ExecuteNonQuery();
                    }

                    // The version is bumped in the same context after the schema change, so a
                    // failing ALTER skips the bump and the catch below runs.
                    DTO.MainConfiguration databaseVersion=MainConfiguration.GetByKey("DatabaseVersion",dbContext);
                    databaseVersion.Value="0.12";
                    MainConfiguration.UpdateValue(databaseVersion,dbContext);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.11 to 0.12. Error altering database: "+ex.Message;
                    // The restore runs in catch, before finally deletes the backup; in the other
                    // order the copy would be gone before it could be put back.
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        // undo database alteration by putting back the backup-file
                        File.Copy(backupFile,dbInfo.DataSource,true);
                    }
                    return;
                }
                finally {
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        // Runs after success, after a restore and after the return in catch alike,
                        // so for Access no backup file is left in the temp folder.
                        File.Delete(backupFile);
                    }
                }
            }
            // Re-reading through GetDbInfo replaces the caller's DbInfo via ref, so VersionFound
            // now holds 0.12 and TryConvert's next test can fire. A failed step returns before
            // reaching this line.
            dbInfo=GetDbInfo(dbInfo.DatabaseType,dbInfo.ConnectionString);
        }
        /// <summary>
        /// Version-only step: it makes no schema change and just moves DatabaseVersion from 0.12 to
        /// 0.13 inside the same backup and restore wrapper.
        /// </summary>
        private static void Convert012To013(ref DbInfo dbInfo) {
            // Create a backup-file
            string backupFile="";
            if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                backupFile=Path.GetTempPath()+Guid.NewGuid().ToString()+Path.GetExtension(dbInfo.DataSource);
                try {
                    File.Copy(dbInfo.DataSource,backupFile);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.12 to 0.13. Error creating backup-file: "+ex.Message;
                    File.Delete(backupFile);
                    return;
                }
            }

            // Alter database-tables
            using( DbContext dbContext=new DbContext(dbInfo.DatabaseType,dbInfo.ConnectionString) ) {
                try {
                    DTO.MainConfiguration databaseVersion=MainConfiguration.GetByKey("DatabaseVersion",dbContext);
                    databaseVersion.Value="0.13";
                    MainConfiguration.UpdateValue(databaseVersion,dbContext);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.12 to 0.13. Error altering database: "+ex.Message;
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        // undo database alteration by putting back the backup-file
                        File.Copy(backupFile,dbInfo.DataSource,true);
                    }
                    return;
                }
                finally {
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        File.Delete(backupFile);
                    }
                }
            }
            dbInfo=GetDbInfo(dbInfo.DatabaseType,dbInfo.ConnectionString);
        }
        /// <summary>
        /// Widens Transformation.FileName to varchar(255) and bumps the version to 0.14.
        /// </summary>
        private static void Convert013To014(ref DbInfo dbInfo) {
            // Create a backup-file
            string backupFile="";
            if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                backupFile=Path.GetTempPath()+Guid.NewGuid().ToString()+Path.GetExtension(dbInfo.DataSource);
                try {
                    File.Copy(dbInfo.DataSource,backupFile);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.13 to 0.14. Error creating backup-file: "+ex.Message;
                    File.Delete(backupFile);
                    return;
                }
            }

            // Alter database-tables
            using( DbContext dbContext=new DbContext(dbInfo.DatabaseType,dbInfo.ConnectionString) ) {
                try {
                    using( DbCommand command=dbContext.CreateDbCommand(
                        "ALTER TABLE [Transformation] ALTER COLUMN FileName varchar(255);"
                        ) ) {
                        command.ExecuteNonQuery();
                    }
                    DTO.MainConfiguration databaseVersion=MainConfiguration.GetByKey("DatabaseVersion",dbContext);
                    databaseVersion.Value="0.14";
                    MainConfiguration.UpdateValue(databaseVersion,dbContext);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.13 to 0.14. Error altering database: "+ex.Message;
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        // undo database alteration by putting back the backup-file
                        File.Copy(backupFile,dbInfo.DataSource,true);
                    }
                    return;
                }
                finally {
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        File.Delete(backupFile);
                    }
                }
            }
            dbInfo=GetDbInfo(dbInfo.DatabaseType,dbInfo.ConnectionString);
        }
        /// <summary>
        /// Turns five text columns across EmbeddedItem, Job, Source and Transformation into Memo,
        /// all in one try. If the third ALTER fails, the first two stay applied on a server
        /// database, while an Access file is restored from its copy.
        /// </summary>
        private static void Convert014To015(ref DbInfo dbInfo) {
            // Create a backup-file
            string backupFile="";
            if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                backupFile=Path.GetTempPath()+Guid.NewGuid().ToString()+Path.GetExtension(dbInfo.DataSource);
                try {
                    File.Copy(dbInfo.DataSource,backupFile);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.14 to 0.15. Error creating backup-file: "+ex.Message;
                    File.Delete(backupFile);
                    return;
                }
            }

            // Alter database-tables
            using( DbContext dbContext=new DbContext(dbInfo.DatabaseType,dbInfo.ConnectionString) ) {
                try {
                    using( DbCommand command=dbContext.CreateDbCommand(
                        "ALTER TABLE [EmbeddedItem] "+
                        "    ALTER COLUMN Item Memo;")) {
                        command.ExecuteNonQuery();
                    }
                    using( DbCommand command=dbContext.CreateDbCommand(
                        "ALTER TABLE [Job] "+
                        "    ALTER COLUMN DefaultDestinationDirectory Memo;")) {
                        command.ExecuteNonQuery();
                    }
                    using( DbCommand command=dbContext.CreateDbCommand(
                        "ALTER TABLE [Source] "+
                        "    ALTER COLUMN SourcePath Memo;")) {
                        command.ExecuteNonQuery();
                    }
                    using( DbCommand command=dbContext.CreateDbCommand(
                        "ALTER TABLE [Transformation] "+
                        "    ALTER COLUMN DestinationDirectory Memo;")) {
                        command.ExecuteNonQuery();
                    }
                    using( DbCommand command=dbContext.CreateDbCommand(
                        "ALTER TABLE [Transformation] "+
                        "    ALTER COLUMN FileName Memo;")) {
                        command.ExecuteNonQuery();
                    }
                    DTO.MainConfiguration databaseVersion=MainConfiguration.GetByKey("DatabaseVersion",dbContext);
                    databaseVersion.Value="0.15";
                    MainConfiguration.UpdateValue(databaseVersion,dbContext);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.14 to 0.15. Error altering database: "+ex.Message;
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        // undo database alteration by putting back the backup-file
                        File.Copy(backupFile,dbInfo.DataSource,true);
                    }
                    return;
                }
                finally {
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        File.Delete(backupFile);
                    }
                }
            }
            dbInfo=GetDbInfo(dbInfo.DatabaseType,dbInfo.ConnectionString);
        }
        /// <summary>
        /// Data-only step: rewrites the stored default of one property for one filter, if that
        /// default row exists, then bumps the version to 0.16.
        /// </summary>
        private static void Convert015To016(ref DbInfo dbInfo) {
            // Create a backup-file
            string backupFile="";
            if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                backupFile=Path.GetTempPath()+Guid.NewGuid().ToString()+Path.GetExtension(dbInfo.DataSource);
                try {
                    File.Copy(dbInfo.DataSource,backupFile);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.15 to 0.16. Error creating backup-file: "+ex.Message;
                    File.Delete(backupFile);
                    return;
                }
            }

            using( DbContext dbContext=new DbContext(dbInfo.DatabaseType,dbInfo.ConnectionString) ) {
                try {
                    // alter FacebookGraphParameter default
                    string filterName=FilterDefName.FacebookGraphApi.ToString();
                    string propertyName=PropertyDefName.FacebookGraphParameter.ToString();

                    DTO.PropertyDefault facebookGraphApiParameter=PropertyDefault.GetByKeys(filterName,propertyName,dbContext);
                    // A missing default row is not an error; the step still bumps the version.
                    if( facebookGraphApiParameter!=null ) {
                        facebookGraphApiParameter.DefaultValue="me?fields=id,name,posts.fields(story)";
                        PropertyDefault.Save(facebookGraphApiParameter,dbContext);
                    }

                    DTO.MainConfiguration databaseVersion=MainConfiguration.GetByKey("DatabaseVersion",dbContext);
                    databaseVersion.Value="0.16";
                    MainConfiguration.UpdateValue(databaseVersion,dbContext);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.15 to 0.16. Error altering database: "+ex.Message;
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        // undo database alteration by putting back the backup-file
                        File.Copy(backupFile,dbInfo.DataSource,true);
                    }
                    return;
                }
                finally {
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        File.Delete(backupFile);
                    }
                }
            }
            dbInfo=GetDbInfo(dbInfo.DatabaseType,dbInfo.ConnectionString);
        }
        /// <summary>
        /// Sets six Source columns (user, password, proxy user and password, server, database
        /// password) to varchar(255), then bumps the version to 0.17.
        /// </summary>
        private static void Convert016To017(ref DbInfo dbInfo) {
            // Create a backup-file
            string backupFile="";
            if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                backupFile=Path.GetTempPath()+Guid.NewGuid().ToString()+Path.GetExtension(dbInfo.DataSource);
                try {
                    File.Copy(dbInfo.DataSource,backupFile);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.16 to 0.17. Error creating backup-file: "+ex.Message;
                    File.Delete(backupFile);
                    return;
                }
            }

            // Alter database-tables
            using( DbContext dbContext=new DbContext(dbInfo.DatabaseType,dbInfo.ConnectionString) ) {
                try {
                    using( DbCommand command=dbContext.CreateDbCommand(
                        "ALTER TABLE [Source] "+
                         "ALTER COLUMN UserID varchar(255);"
                        ) ) {
                        command.ExecuteNonQuery();
                    }
                    using( DbCommand command=dbContext.CreateDbCommand(
                        "ALTER TABLE [Source] "+
                         "ALTER COLUMN [Password] varchar(255);"
                        ) ) {
                        command.ExecuteNonQuery();
                    }
                    using( DbCommand command=dbContext.CreateDbCommand(
                        "ALTER TABLE [Source] "+
                         "ALTER COLUMN ProxyUserName varchar(255);"
                        ) ) {
                        command.ExecuteNonQuery();
                    }
                    using( DbCommand command=dbContext.CreateDbCommand(
                        "ALTER TABLE [Source] "+
                         "ALTER COLUMN ProxyPassword varchar(255);"
                        ) ) {
                        command.ExecuteNonQuery();
                    }
                    using( DbCommand command=dbContext.CreateDbCommand(
                        "ALTER TABLE [Source] "+
                         "ALTER COLUMN Server varchar(255);"
                        ) ) {
                        command.ExecuteNonQuery();
                    }
                    using( DbCommand command=dbContext.CreateDbCommand(
                        "ALTER TABLE [Source] "+
                         "ALTER COLUMN DatabasePassword varchar(255);"
                        ) ) {
                        command.ExecuteNonQuery();
                    }
                    DTO.MainConfiguration databaseVersion=MainConfiguration.GetByKey("DatabaseVersion",dbContext);
                    databaseVersion.Value="0.17";
                    MainConfiguration.UpdateValue(databaseVersion,dbContext);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.16 to 0.17. Error altering database: "+ex.Message;
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        // undo database alteration by putting back the backup-file
                        File.Copy(backupFile,dbInfo.DataSource,true);
                    }
                    return;
                }
                finally {
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        File.Delete(backupFile);
                    }
                }
            }
            dbInfo=GetDbInfo(dbInfo.DatabaseType,dbInfo.ConnectionString);
        }
        /// <summary>
        /// Schema changes here run only for MsSql, turning long text columns into Memo or
        /// nvarchar(max). Every other type just has its version moved to 0.18, after the Access
        /// backup is made.
        /// </summary>
        private static void Convert017To018(ref DbInfo dbInfo) {
            // Create a backup-file
            string backupFile="";
            if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                backupFile=Path.GetTempPath()+Guid.NewGuid().ToString()+Path.GetExtension(dbInfo.DataSource);
                try {
                    File.Copy(dbInfo.DataSource,backupFile);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.17 to 0.18. Error creating backup-file: "+ex.Message;
                    File.Delete(backupFile);
                    return;
                }
            }

            using( DbContext dbContext=new DbContext(dbInfo.DatabaseType,dbInfo.ConnectionString) ) {
                try {
                    if( dbInfo.DatabaseType==DatabaseType.MsSql ) {
                        using( DbCommand command=dbContext.CreateDbCommand(
                            "ALTER TABLE [EmbeddedItem] "+
                             "ALTER COLUMN Item Memo;"
                            ) ) {
                            command.ExecuteNonQuery();
                        }
                        using( DbCommand command=dbContext.CreateDbCommand(
                            "ALTER TABLE [EventLog] "+
                             "ALTER COLUMN Data nvarchar(max);"
                            ) ) {
                            command.ExecuteNonQuery();
                        }
                        using( DbCommand command=dbContext.CreateDbCommand(
                            "ALTER TABLE [Job] "+
                             "ALTER COLUMN Description nvarchar(max);"
                            ) ) {
                            command.ExecuteNonQuery();
                        }
                        using( DbCommand command=dbContext.CreateDbCommand(
                            "ALTER TABLE [Job] "+
                             "ALTER COLUMN DefaultDestinationDirectory nvarchar(max);"
                            ) ) {
                            command.ExecuteNonQuery();
                        }
                        using( DbCommand command=dbContext.CreateDbCommand(
                            "ALTER TABLE [PropertyDefault] "+
                             "ALTER COLUMN DefaultValue nvarchar(max);"
                            ) ) {
                            command.ExecuteNonQuery();
                        }
                        using( DbCommand command=dbContext.CreateDbCommand(
                            "ALTER TABLE [Property] "+
                             "ALTER COLUMN PropertyValue nvarchar(max);"
                            ) ) {
                            command.ExecuteNonQuery();
                        }
                        using( DbCommand command=dbContext.CreateDbCommand(
                            "ALTER TABLE [ResultLog] "+
                             "ALTER COLUMN Info nvarchar(max);"
                            ) ) {
                            command.ExecuteNonQuery();
                        }
                        using( DbCommand command=dbContext.CreateDbCommand(
                            "ALTER TABLE [Source] "+
                            "    ALTER COLUMN SourcePath Memo;")) {
                            command.ExecuteNonQuery();
                        }
                        using( DbCommand command=dbContext.CreateDbCommand(
                            "ALTER TABLE [Transformation] "+
                            "    ALTER COLUMN DestinationDirectory Memo;")) {
                            command.ExecuteNonQuery();
                        }
                        using( DbCommand command=dbContext.CreateDbCommand(
                            "ALTER TABLE [Transformation] "+
                            "    ALTER COLUMN FileName Memo;")) {
                            command.ExecuteNonQuery();
                        }
                        using( DbCommand command=dbContext.CreateDbCommand(
                            "ALTER TABLE [Transformation] "+
                             "ALTER COLUMN Description nvarchar(max);"
                            ) ) {
                            command.ExecuteNonQuery();
                        }
                    }
                    DTO.MainConfiguration databaseVersion=MainConfiguration.GetByKey("DatabaseVersion",dbContext);
                    databaseVersion.Value="0.18";
                    MainConfiguration.UpdateValue(databaseVersion,dbContext);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.17 to 0.18. Error altering database: "+ex.Message;
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        // undo database alteration by putting back the backup-file
                        File.Copy(backupFile,dbInfo.DataSource,true);
                    }
                    return;
                }
                finally {
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        File.Delete(backupFile);
                    }
                }
            }
            dbInfo=GetDbInfo(dbInfo.DatabaseType,dbInfo.ConnectionString);
        }
        /// <summary>
        /// Adds Transformation.AuthenticationEnabled for every type. It then adds UserId and
        /// Password on Transformation and Kind on Source, as nvarchar(255) on MsSql and
        /// varchar(255) for any other type, and bumps the version to 0.19.
        /// </summary>
        private static void Convert018To019(ref DbInfo dbInfo) {
            // Create a backup-file
            string backupFile="";
            if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                backupFile=Path.GetTempPath()+Guid.NewGuid().ToString()+Path.GetExtension(dbInfo.DataSource);
                try {
                    File.Copy(dbInfo.DataSource,backupFile);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.18 to 0.19. Error creating backup-file: "+ex.Message;
                    File.Delete(backupFile);
                    return;
                }
            }

            // Alter database-tables
            using( DbContext dbContext=new DbContext(dbInfo.DatabaseType,dbInfo.ConnectionString) ) {
                try {
                    // MSSQL and Access are very different in the way they handle login per database, etc.
                    using( DbCommand command=dbContext.CreateDbCommand(
                        "ALTER TABLE [Transformation] "+
                         "ADD AuthenticationEnabled YESNO;"
                        ) ) {
                        command.ExecuteNonQuery();
                    }
                    // The MsSql branch uses Unicode nvarchar columns; the else branch serves every
                    // other type.
                    if( dbInfo.DatabaseType==DatabaseType.MsSql ) {
                        using( DbCommand command=dbContext.CreateDbCommand(
                            "ALTER TABLE [Transformation] "+
                             "ADD [UserId] nvarchar(255);"
                            ) ) {
                            command.ExecuteNonQuery();
                        }
                        using( DbCommand command=dbContext.CreateDbCommand(
                            "ALTER TABLE [Transformation] "+
                             "ADD [Password] nvarchar(255);"
                            ) ) {
                                command.ExecuteNonQuery();
                            }
                            using( DbCommand command=dbContext.CreateDbCommand(
                                "ALTER TABLE [Source] "+
                                    "ADD [Kind] nvarchar(255);"
                                ) ) {
                                    command.ExecuteNonQuery();
                                }
                            }
                            else {
                            using( DbCommand command=dbContext.CreateDbCommand(
                                "ALTER TABLE [Transformation] "+
                                    "ADD [UserId] varchar(255);"
                                ) ) {
                                    command.ExecuteNonQuery();
                                }
                                using( DbCommand command=dbContext.CreateDbCommand(
                                    "ALTER TABLE [Transformation] "+
                                        "ADD [Password] varchar(255);"
                                    ) ) {
                                        command.ExecuteNonQuery();
                                    }
                                    using( DbCommand command=dbContext.CreateDbCommand(
                                        "ALTER TABLE [Source] "+
                                        "ADD [Kind] varchar(255);"
                                        ) ) {
                                            command.ExecuteNonQuery();
                                        }
                                    }

                    DTO.MainConfiguration databaseVersion=MainConfiguration.GetByKey("DatabaseVersion",dbContext);
                    databaseVersion.Value="0.19";
                    MainConfiguration.UpdateValue(databaseVersion,dbContext);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.18 to 0.19. Error altering database: "+ex.Message;
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        // undo database alteration by putting back the backup-file
                        File.Copy(backupFile,dbInfo.DataSource,true);
                    }
                    return;
                }
                finally {
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        File.Delete(backupFile);
                    }
                }
            }
            dbInfo=GetDbInfo(dbInfo.DatabaseType,dbInfo.ConnectionString);
        }

        /// <summary>
        /// Adds a ServiceConnectTimestamp configuration row with value 0 if it is absent and bumps
        /// the version to 0.20. Unlike the earlier steps, the backup copy here overwrites an
        /// existing target.
        /// </summary>
        private static void Convert019To020(ref DbInfo dbInfo) {
            // Create a backup-file
            string backupFile="";
            if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                backupFile=Path.GetTempPath()+Guid.NewGuid().ToString()+Path.GetExtension(dbInfo.DataSource);
                try {
                    File.Copy(dbInfo.DataSource,backupFile,true);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.19 to 0.20. Error creating backup-file: "+ex.Message;
                    File.Delete(backupFile);
                    return;
                }
            }

            // Alter database-tables
            using( DbContext dbContext=new DbContext(dbInfo.DatabaseType,dbInfo.ConnectionString) ) {
                try {
                    // Insert-if-absent means a rerun after a partial failure doesn't add the key
                    // twice.
                    InsertNewMainConfiguration(dbContext,"ServiceConnectTimestamp","0");
                    DTO.MainConfiguration databaseVersion=MainConfiguration.GetByKey("DatabaseVersion",dbContext);
                    databaseVersion.Value="0.20";
                    MainConfiguration.UpdateValue(databaseVersion,dbContext);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.19 to 0.20. Error altering database: "+ex.Message;
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        // undo database alteration by putting back the backup-file
                        File.Copy(backupFile,dbInfo.DataSource,true);
                    }
                    return;
                }
                finally {
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        File.Delete(backupFile);
                    }
                }
            }
            dbInfo=GetDbInfo(dbInfo.DatabaseType,dbInfo.ConnectionString);
        }
        /// <summary>
        /// Adds Transformation.CheckSourceTimestamp and records version 0.21 through
        /// UpdateDbVersion; it is the last step done inline before converter objects take over.
        /// </summary>
        private static void Convert020To021(ref DbInfo dbInfo) {
            // Create a backup-file
            string backupFile="";
            if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                backupFile=Path.GetTempPath()+Guid.NewGuid().ToString()+Path.GetExtension(dbInfo.DataSource);
                try {
                    File.Copy(dbInfo.DataSource,backupFile,true);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.20 to 0.21. Error creating backup-file: "+ex.Message;
                    File.Delete(backupFile);
                    return;
                }
            }

            // Alter database-tables
            using( DbContext dbContext=new DbContext(dbInfo.DatabaseType,dbInfo.ConnectionString) ) {
                try {
                    using( DbCommand command=dbContext.CreateDbCommand(
                        "ALTER TABLE [Transformation] "+
                        "ADD CheckSourceTimestamp YESNO;"
                        ) ) {
                        command.ExecuteNonQuery();
                    }
                    UpdateDbVersion("0.21",dbContext);
                }
                catch(Exception ex) {
                    dbInfo.CheckResult="Error converting database from 0.20 to 0.21. Error altering database: "+ex.Message;
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        // undo database alteration by putting back the backup-file
                        File.Copy(backupFile,dbInfo.DataSource,true);
                    }
                    return;
                }
                finally {
                    if( dbInfo.DatabaseType==DatabaseType.Access || dbInfo.DatabaseType == DatabaseType.Access2007) {
                        File.Delete(backupFile);
                    }
                }
            }
            dbInfo=GetDbInfo(dbInfo.DatabaseType,dbInfo.ConnectionString);
        }

        /// <summary>
        /// Internal, so other classes in this assembly can bump the version with the same
        /// read-modify-write. It assumes the DatabaseVersion row exists: a null from GetByKey would
        /// throw on the assignment, which a caller's try turns into a failed step.
        /// </summary>
        internal static void UpdateDbVersion(string vNew,DbContext dbContext) {
            DTO.MainConfiguration databaseVersion=MainConfiguration.GetByKey("DatabaseVersion",dbContext);
            databaseVersion.Value=vNew;
            MainConfiguration.UpdateValue(databaseVersion,dbContext);
        }

        /// <summary>
        /// Runs one SELECT against a database described by loose parts and returns its rows in a
        /// new DataTable. The connection string is built per type. The adapter, command and
        /// connection come from a DatabaseFactory for the mapped library type, and timeoutSec
        /// becomes the CommandTimeout. Any failure during Fill is rethrown as ApplicationException
        /// with the original as inner exception.
        /// </summary>
        public static DataTable GetDataTable(DatabaseType? databaseTypeAsEnum,
                                                        string servername,
                                                        int port,
                                                        string database,
                                                        string databasePassword,
                                                        string workgroupFile,
                                                        string userId,
                                                        string password,
                                                        string selectCommand,
                                                        int timeoutSec) {
            var result=new DataTable();
            string connectionString="";
            Cylerio.CommonLibrary.Database.DatabaseType databaseType;
            // A null type and any type outside the three cases end in the same
            // ApplicationException.
            if (!databaseTypeAsEnum.HasValue) throw new ApplicationException("invalid transformationdef");
            switch( databaseTypeAsEnum.Value ) {
            case DatabaseType.Access:
            case DatabaseType.Access2007:
                // Maps this project's enum onto the library enum; only the two Access variants
                // share a case, so the ternary picks between them.
                databaseType=(databaseTypeAsEnum == DatabaseType.Access)?Cylerio.CommonLibrary.Database.DatabaseType.Access:Cylerio.CommonLibrary.Database.DatabaseType.Access2007;
                if( databaseType==Cylerio.CommonLibrary.Database.DatabaseType.Access ) {
                    connectionString="Provider=Microsoft.Jet.OLEDB.4.0; Data Source="+database+";";
                }
                else {
                    // Access2007 files are opened read-only through Mode=Read; the Jet string
                    // above sets no mode, so the provider default applies.
                    connectionString="Provider=Microsoft.ACE.OLEDB.12.0;Mode=Read;Data source="+database+";";
                }
                if (!databasePassword.IsNullOrBlanc()) {
                    connectionString+="Jet OLEDB:Database Password=" + databasePassword+";";
                }
                // A workgroup file turns on workgroup security, and that is the only case where
                // user and password are added for Access.
                if( !workgroupFile.IsNullOrBlanc() ) {
                    connectionString+="Jet OLEDB:System database="+workgroupFile+";";
                    connectionString+="User Id="+userId+";";
                    connectionString+="Password="+password+";";
                }
                break;
            case DatabaseType.MsSql:
                databaseType=Cylerio.CommonLibrary.Database.DatabaseType.MsSql;
                connectionString="Server="+servername+";Initial Catalog="+database+";User Id="+userId+";Password="+password+";";
                // User Id and Password are always written, even when empty; a blank user also asks
                // for Windows integrated security, so no user gives User Id=;Password=;Integrated
                // Security=SSPI;.
                if( userId.IsNullOrBlanc() ) {
                    connectionString+="Integrated Security=SSPI;Persist Security Info=False;";
                }
                break;
            case DatabaseType.MySql:
                databaseType=Cylerio.CommonLibrary.Database.DatabaseType.MySql;
                connectionString="Server="+servername+";Database="+database+";Uid="+userId+";Pwd="+password+";";
                // Port 0 leaves the provider's default port in place; any other value is appended,
                // e.g. 3307 adds Port=3307;.
                if( port != 0 ) {
                    connectionString+="Port="+port.ToString()+";";
                }
                break;
            default:
                throw new ApplicationException("invalid transformationdef");
            }
            var databaseFactory=new DatabaseFactory(databaseType);
            using (var da=databaseFactory.CreateDbDataAdapter()) {
                da.SelectCommand=databaseFactory.CreateDbCommand();
                da.SelectCommand.CommandText=selectCommand;
                da.SelectCommand.Connection=databaseFactory.CreateDbConnection();
                da.SelectCommand.Connection.ConnectionString=connectionString;
                da.SelectCommand.CommandTimeout=timeoutSec;
                try {
                    // Fill opens the connection when it is closed and closes it again afterwards,
                    // so no explicit Open is needed.
                    da.Fill(result);
                }
                catch(Exception ex) {
                    throw new ApplicationException("Exception reading database: "+ex.Message,ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Picks the first connection string, in configuration order, whose name parses as a
        /// DatabaseType ignoring case (e.g. an entry named mssql matches MsSql), and checks that
        /// database. Enum.TryParse also accepts numeric names, so an entry named 1 parses too.
        /// SaveDbInfo moves the saved entry to the front so that it is the one found here. With no
        /// match, an Access DbInfo carrying only an error message is returned.
        /// </summary>
        public static DbInfo GetDbInfo() {
            foreach( ConnectionStringSettings connectionStringSetting in ConfigurationManager.ConnectionStrings ) {
                DatabaseType databaseType;
                if( Enum.TryParse<DatabaseType>(connectionStringSetting.Name,true,out databaseType) ) {
                    return GetDbInfo(databaseType);
                }
            }
            return new DbInfo(DatabaseType.Access) { CheckResult="No valid connection name found in app.config"};
        }

        /// <summary>
        /// Builds a fresh DbInfo for one type and judges it in stages, returning at the first
        /// failure with CheckResult set: configuration entry, opening, reading DatabaseVersion,
        /// writing it back, version match. The entry named after the type is required only when
        /// connectString is blank; a given string is used as is, and IsSaved tells whether it
        /// equals the stored one. Conversion steps call this to re-read the database after changing
        /// it.
        /// </summary>
        public static DbInfo GetDbInfo(DatabaseType databaseType,string connectString="") {
            var dbInfo=new DbInfo(databaseType);
            dbInfo.CheckResult="unknown";
            dbInfo.VersionRequired=RequiredVersion;
            ConnectionStringSettings connectionStringSettings;
            try {
                // Looked up by the enum member's name, so a MsSql database needs an entry named
                // after that member.
                connectionStringSettings=ConfigurationManager.ConnectionStrings[databaseType.ToString()];
            }
            catch(Exception) {
                dbInfo.CheckResult="No connection named "+databaseType.ToString()+" found in app.config";
                return dbInfo;
            }
            if (connectString.IsNullOrBlanc()) {
                if (connectionStringSettings == null) {
                    dbInfo.CheckResult="No connection named "+databaseType.ToString()+" found in app.config";
                    return dbInfo;
                }
                connectString=connectionStringSettings.ConnectionString;
            }
            if (connectionStringSettings != null) dbInfo.ConnectionName=connectionStringSettings.Name;
            dbInfo.ConnectionString=connectString;
            if (connectionStringSettings != null) {
                dbInfo.IsSaved=dbInfo.ConnectionString.Equals(connectionStringSettings.ConnectionString);
                dbInfo.ProviderName=connectionStringSettings.ProviderName;
            }
            // Each field is taken by regex and needs a trailing semicolon: Data Source=C:\db.mdb;
            // gives C:\db.mdb, but a final pair with no ; is not captured. A missing key gives an
            // empty string, not null.
            dbInfo.DataSource=new Regex(".*Data Source=([^;]*);",RegexOptions.IgnoreCase).Match(connectString).Groups[1].Value;
            dbInfo.DatabasePassword=new Regex(".*Database Password=([^;]*);",RegexOptions.IgnoreCase).Match(connectString).Groups[1].Value;
            // Server details are not parsed from the string; these fixed values only fill the
            // fields.
            dbInfo.Server="n.a.";
            dbInfo.ServerPort=0;
            dbInfo.WorkgroupFile=new Regex(".*System Database=([^;]*);",RegexOptions.IgnoreCase).Match(connectString).Groups[1].Value;
            dbInfo.UserId=new Regex(".*User Id=([^;]*);",RegexOptions.IgnoreCase).Match(connectString).Groups[1].Value;
            // The leading .* is greedy, so the last Password= in the string wins; with Database
            // Password=a; followed by Password=b; this gives b.
            dbInfo.Password=new Regex(".*Password=([^;]*);",RegexOptions.IgnoreCase).Match(connectString).Groups[1].Value;
            try {
                // The outer catch covers failures in creating or disposing the context, and those
                // are reported as the database not opening.
                using( var dbContext=new DbContext(databaseType,connectString) ) {
                    // check if database version is valid
                    DTO.MainConfiguration databaseVersion;
                    try {
                        // A failed read returns with VersionFound emptied, and DbCanBeOpened is
                        // not set even though the context was created.
                        databaseVersion=MainConfiguration.GetByKey("DatabaseVersion",dbContext);
                        dbInfo.VersionFound=databaseVersion.Value;
                    }
                    catch(Exception ex) {
                        dbInfo.CheckResult="Unable to read data"+Environment.NewLine+ex.Message;
                        dbInfo.VersionFound="";
                        return dbInfo;
                    }
                    // check if we have reader and writer access
                    try {
                        // Writes the value just read back unchanged; this only proves write
                        // permission and leaves the data as it was.
                        MainConfiguration.UpdateValue(databaseVersion,dbContext);
                    }
                    catch(Exception ex) {
                        dbInfo.CheckResult="Unable to write data"+Environment.NewLine+ex.Message;
                        return dbInfo;
                    }
                }
            }
            catch(Exception ex) {
                dbInfo.CheckResult="Unable to open database"+Environment.NewLine+ex.Message;
                dbInfo.DbFound=false;
                return dbInfo;
            }
            // Reached only after both the read and the write succeeded.
            dbInfo.DbCanBeOpened=true;
            dbInfo.DbFound=true;
            //default:
            dbInfo.CheckResult="Ok";
            dbInfo.DbValid=true;
            // Compared ignoring case under the current culture. Found 0.23 against required 0.25
            // marks the database invalid, and the check-only TryConvert then sets
            // DbCanBeConverted; a version outside the known chain, such as 0.30, doesn't set it.
            if( !dbInfo.VersionFound.Equals(dbInfo.VersionRequired,StringComparison.CurrentCultureIgnoreCase) ) {
                dbInfo.CheckResult="Invalid databaseversion";
                dbInfo.DbValid=false;
                TryConvert(true,ref dbInfo);
                return dbInfo;
            }
            return dbInfo;
        }

        /// <summary>
        /// Save connectionstring or create new
        /// </summary>
        /// <param name="dbInfo">dbinfo</param>
        /// <returns>dbInfo</returns>
        public static DbInfo SaveDbInfo(DbInfo dbInfo) {
            // Writes dbInfo's connection into the executable's configuration file, then rewrites
            // the section so that connection comes first, because GetDbInfo() with no arguments
            // takes the first usable entry. The first pass matches names exactly and adds a new
            // entry when none has the name; the second pass matches ignoring case. RefreshSection
            // after each Save makes ConfigurationManager re-read the file instead of serving
            // cached values. The return value is a fresh GetDbInfo() check, not the dbInfo passed
            // in.
            Configuration config=ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
	        ConnectionStringSettingsCollection connections=config.ConnectionStrings.ConnectionStrings;
			// Copied to an array so the search runs over a snapshot of the entries.
			ConnectionStringSettings[] strings=new ConnectionStringSettings[connections.Count];
			connections.CopyTo(strings,0);

	        ConnectionStringSettings save=strings.FirstOrDefault(csse => csse.Name == dbInfo.ConnectionName);
	        if (save == null) {
				connections.Add(new ConnectionStringSettings() { Name=dbInfo.ConnectionName,ConnectionString=dbInfo.ConnectionString,ProviderName=dbInfo.ProviderName});
			}
			else
			{
				save.ConnectionString=dbInfo.ConnectionString;
				save.ProviderName=dbInfo.ProviderName;
			}
	        config.Save();
	        ConfigurationManager.RefreshSection("connectionStrings");

            // Reopened after the save so the reorder starts from what is now in the file.
            config=ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            connections=config.ConnectionStrings.ConnectionStrings;
            strings=new ConnectionStringSettings[connections.Count];
            connections.CopyTo(strings,0);
            // Clearing and re-adding puts the matched entry first and the rest after it, in their
            // earlier relative order; e.g. entries Access, MsSql with MsSql saved become MsSql,
            // Access.
            connections.Clear();

            // First throws if no entry matches; the first pass has just written one under this
            // name.
            var connMediaServer=strings.First(c => c.Name.Equals(dbInfo.ConnectionName, StringComparison.InvariantCultureIgnoreCase));
            connections.Add(connMediaServer);
            foreach( var conn in strings.Where( c => !c.Name.Equals(dbInfo.ConnectionName, StringComparison.InvariantCultureIgnoreCase))) {
                connections.Add(conn);
            }

            config.Save();
            ConfigurationManager.RefreshSection("connectionStrings");
            return GetDbInfo();
        }

        /// <summary>
        /// Build query to update database from xmlfile. Returns dbupdate.xml report
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <param name="databaseTypeAsEnum"></param>
        /// <param name="server"></param>
        /// <param name="serverPort"></param>
        /// <param name="database"></param>
        /// <param name="dbPassword"></param>
        /// <param name="workgroupFile"></param>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        /// <param name="insertQueryPattern">INSERT INTO Tablename (Column1, Column2, Column3) VALUES (<Element@attribute>, <Element1>,<Element2>)</param>
        /// <param name="updateQueryPattern">UPDATE Tablename SET Column1=<Element@attribute>, Column2=<Element1>, Column3=<Elemen2> WHERE Id=<Element0></param>
        /// <param name="timeoutSec"></param>
        /// <returns>string : dbupdate report</returns>
        public static string UpdateTableFromXml(XmlDocument xmlDocument,
                                            DatabaseType databaseTypeAsEnum,
                                            string server,
                                            int serverPort,
                                            string database,
                                            string dbPassword,
                                            string workgroupFile,
                                            string userId,
                                            string password,
                                            string insertQueryPattern,
                                            string updateQueryPattern,
                                            int timeoutSec,
                                            string recordElement,
                                            string idElement,
                                            string idField,
                                            string idDatatype) {
            // Collects one line per failed statement. An empty return means no statement failed.
            StringBuilder resultLog=new StringBuilder();
            // Upserts one database row per XML record element and returns the collected error
            // text. It builds a connection string for the type and derives the table name from the
            // query patterns. For each record it gathers child element and attribute values and
            // counts rows with the record's id. A count of zero runs the insert pattern and any
            // other count runs the update pattern, with every placeholder bound as a parameter.
            // Only the exact, case-sensitive string numeric makes the id a decimal parameter.
            bool idIsNumeric=idDatatype.Equals("numeric");
            string connectionString="";
            Cylerio.CommonLibrary.Database.DatabaseType databaseType;
            switch( databaseTypeAsEnum ) {
            case DatabaseType.Access:
            case DatabaseType.Access2007:
                databaseType=(databaseTypeAsEnum == DatabaseType.Access)?Cylerio.CommonLibrary.Database.DatabaseType.Access:Cylerio.CommonLibrary.Database.DatabaseType.Access2007;
                if( databaseType==Cylerio.CommonLibrary.Database.DatabaseType.Access ) {
                    connectionString="Provider=Microsoft.Jet.OLEDB.4.0; Data Source="+database+";";
                }
                else {
                    // Unlike GetDataTable, the Access2007 string sets no Mode=Read, since this
                    // method writes.
                    connectionString="Provider=Microsoft.ACE.OLEDB.12.0;Data source="+database+";";
                }
                if (!dbPassword.IsNullOrBlanc()) {
                    connectionString+="Jet OLEDB:Database Password=" + dbPassword+";";
                }
                if( !workgroupFile.IsNullOrBlanc() ) {
                    connectionString+="Jet OLEDB:System database="+workgroupFile+";";
                    connectionString+="User Id="+userId+";";
                    connectionString+="Password="+password+";";
                }
                break;
            case DatabaseType.MsSql:
                databaseType=Cylerio.CommonLibrary.Database.DatabaseType.MsSql;
                connectionString="Server="+server+";Initial Catalog="+database+";User Id="+userId+";Password="+password+";";
                if( userId.IsNullOrBlanc() ) {
                    connectionString+="Integrated Security=SSPI;Persist Security Info=False;";
                }
                break;
            case DatabaseType.MySql:
                databaseType=Cylerio.CommonLibrary.Database.DatabaseType.MySql;
                connectionString="Server="+server+";Database="+database+";Uid="+userId+";Pwd="+password+";";
                if( serverPort != 0 ) {
                    connectionString+="Port="+serverPort.ToString()+";";
                }
                break;
            default:
                // An unsupported type here throws ArgumentException, where GetDataTable throws
                // ApplicationException.
                throw new ArgumentException("Invalid argument in UpdateTableFromXml","databaseTypeAsEnum");
            }
            // Concatenating lets one check reject the case where both patterns are null, empty or
            // blank; either pattern alone is enough.
            if( string.IsNullOrWhiteSpace(insertQueryPattern+updateQueryPattern) ) {
                throw new ArgumentException("No query specified","insertQueryPattern");
            }
            string tableName="";
            if( !string.IsNullOrWhiteSpace(insertQueryPattern) ) {
                // Captures the word characters after INSERT INTO, skipping one optional non-word
                // character on each side, so INSERT INTO [Items] (A) VALUES (<A>) gives Items. A
                // pattern the regex can't read yields an empty name.
                tableName=Regex.Match(insertQueryPattern,@"INSERT INTO [\W]?([\w]+)[\W]?\s.+",RegexOptions.IgnoreCase).Groups[1].Value;
            }
            if( !string.IsNullOrWhiteSpace(updateQueryPattern) ) {
                string tableName2=Regex.Match(updateQueryPattern,@"UPDATE [\W]?([\w]+)[\W]?\s.+",RegexOptions.IgnoreCase).Groups[1].Value;
                // When both patterns are given, their table names must match ignoring case; an
                // empty insert name skips the test, and the update name is used.
                if( !string.IsNullOrWhiteSpace(tableName) && !tableName.Equals(tableName2,StringComparison.InvariantCultureIgnoreCase) ) {
                    throw new ArgumentException("tablename in insert query does not match table name in update query");
                }
                tableName=tableName2;
            }
            var databaseFactory=new DatabaseFactory(databaseType);
            using (DbConnection dbConnection=databaseFactory.CreateDbConnection()) {
                dbConnection.ConnectionString=connectionString;
                // One connection stays open for all records. Statements run without a transaction,
                // so rows written before a later failure stay written.
                dbConnection.Open();
                // GetElementsByTagName finds matching elements at any depth, in document order,
                // not only direct children of the root.
                XmlNodeList xmlNodeListRecord=xmlDocument.GetElementsByTagName(recordElement);
                // remove ending semi-colon
                string query=Regex.Replace(insertQueryPattern??"",@";$","");
                // Only one trailing semicolon is stripped; the id condition is appended after the
                // update text and must not follow a semicolon.
                string queryUpdate=Regex.Replace(updateQueryPattern??"",@";$","");
                // The patterns name fields as [name]; MySql quotes them with backticks.
                if( databaseType==Cylerio.CommonLibrary.Database.DatabaseType.MySql ) {
                    query=query.Replace("[","`").Replace("]","`");
                    queryUpdate=queryUpdate.Replace("[","`").Replace("]","`");
                }
                // The configured id field may be written with or without brackets; they are
                // trimmed and replaced by the delimiters Common returns for this type.
                string idColumn=Common.GetFieldDelimiterOpen(databaseType)+idField.Trim('[',']')+Common.GetFieldDelimiterClose(databaseType);
                foreach( XmlNode nodeRecord in xmlNodeListRecord ) {
                    // Keys ignore case. Only child elements are read, not comments or text. The first
                    // occurrence of a child element or attribute name wins; later duplicates in the
                    // same record are ignored.
                    var values=new Dictionary<string,string>(StringComparer.InvariantCultureIgnoreCase);
                    var idValue="";
                    foreach( XmlNode node in nodeRecord.SelectNodes("*") ) {
                        foreach( XmlAttribute attribute in node.Attributes ) {
                            string attributeKey=node.Name+"@"+attribute.Name;
                            if( !values.ContainsKey(attributeKey) ) {
                                values[attributeKey]=attribute.Value;
                            }
                        }
                        // InnerXml keeps child markup and entity escapes, so an element holding a
                        // & b stores a &amp; b, not a & b.
                        string nodeValue=node.InnerXml;
                        if( !values.ContainsKey(node.Name) ) {
                            values[node.Name]=nodeValue;
                        }
                        // Unlike values, the id is overwritten by each matching child, so with
                        // duplicate id elements the last one is used; a record with no id element
                        // keeps an empty string.
                        if (node.Name.Equals(idElement,StringComparison.InvariantCultureIgnoreCase)) {
                            idValue=nodeValue;
                        }
                    }
                    object idParameterValue=idValue;
                    if( idIsNumeric ) {
                        decimal numericId;
                        // Invariant culture with NumberStyles.Number turns 1,234.50 into 1234.50.
                        // A value that won't parse stays a string parameter rather than failing.
                        if( decimal.TryParse(idValue,NumberStyles.Number,CultureInfo.InvariantCulture,out numericId) ) {
                            idParameterValue=numericId;
                        }
                    }
                    bool insert;
                    using( DbCommand commandQueryCount=dbConnection.CreateCommand() ) {
                        // Existence test with the id bound as a parameter rather than written into
                        // the text.
                        commandQueryCount.CommandText=@"SELECT COUNT(*) FROM "+Common.GetFieldDelimiterOpen(databaseType)+tableName+Common.GetFieldDelimiterClose(databaseType)+" WHERE "+idColumn+" = "+AddParameter(commandQueryCount,idParameterValue);
                        // The scalar is read through its string form so any integer type the
                        // provider returns parses. A count of 0 means insert; any other count
                        // means update, and the update then reaches every row with that id.
                        insert=long.Parse(commandQueryCount.ExecuteScalar().ToString())==0;
                    }
                    // A record whose query (insert or update) is not given is left out.
                    if( string.IsNullOrWhiteSpace(insert?query:queryUpdate) ) {
                        continue;
                    }
                    using( DbCommand commandQuery=dbConnection.CreateCommand() ) {
                        if( insert ) {
                            commandQuery.CommandText=BindPlaceholders(commandQuery,query,values);
                        }
                        else {
                            string updateText=BindPlaceholders(commandQuery,queryUpdate,values);
                            // The test is case-sensitive and needs a space on each side of WHERE.
                            // With a WHERE, the id test is ANDed on: UPDATE T SET A=<X> WHERE B=1
                            // becomes UPDATE T SET A=@p0 WHERE B=1 AND (idColumn = @p1).
                            if( queryUpdate.Contains(" WHERE ") ) {
                                // The id parameter is added after the placeholders, so its number
                                // follows theirs and matches its place in the text.
                                commandQuery.CommandText=updateText+" AND ("+idColumn+" = "+AddParameter(commandQuery,idParameterValue)+")";
                            }
                            else {
                                // Without a WHERE, the id test becomes the whole condition.
                                commandQuery.CommandText=updateText+" WHERE "+idColumn+" = "+AddParameter(commandQuery,idParameterValue);
                            }
                        }
                        try {
                            commandQuery.ExecuteNonQuery();
                        }
                        catch(DbException ex) {
                            // Only DbException is caught and logged by its message; any other
                            // exception, and any failure of the count query, ends the whole run.
                            resultLog.AppendLine(ex.Message);
                        }
                    }
                }
            }
            return resultLog.ToString();
        }

        private static string BindPlaceholders(DbCommand command,string pattern,IDictionary<string,string> values) {
            return Regex.Replace(pattern,@"'\<([^<>'\s]+)\>'|\<([^<>'\s]+)\>",m => {
                // Group 1 is the quoted form and group 2 the bare one; each match fills exactly
                // one of them.
                string key=m.Groups[1].Success?m.Groups[1].Value:m.Groups[2].Value;
                string value;
                if( !values.TryGetValue(key,out value) ) {
                    // An unknown placeholder is kept as it was and reaches the database as literal
                    // text.
                    return m.Value;
                }
                return AddParameter(command,value);
            });
        }

        private static string AddParameter(DbCommand command,object value) {
            DbParameter parameter=command.CreateParameter();
            parameter.ParameterName="@p"+command.Parameters.Count.ToString(CultureInfo.InvariantCulture);
            // null becomes DBNull.Value, the value ADO.NET providers use for SQL NULL.
            parameter.Value=value??DBNull.Value;
            command.Parameters.Add(parameter);
            return parameter.ParameterName;
        }

        /// <summary>
        /// The caller owns and must dispose the returned context. The static DbInfo is used when
        /// set, so setting it first decides which database every context targets.
        /// </summary>
        public static DbContext CreateDbContext() {
            DbContext dbContext;
            if( _dbInfo!=null ) {
                dbContext=new DbContext(_dbInfo.DatabaseType,_dbInfo.ConnectionString);
            }
            else {
                dbContext=new DbContext();
            }
            return dbContext;
        }

        /// <summary>
        /// Runs a creation script from the common application data folder for MsSql or MySql; any
        /// other type does nothing. Scripts run through CreateDbContext, which uses the static
        /// DbInfo rather than the dbInfo argument, so the static property must point at the target
        /// first. The argument supplies only the type and, for MsSql, the database name.
        /// </summary>
        public static void CreateDbTables(DbInfo dbInfo) {
            string appDataFolder=System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);

            if( dbInfo.DatabaseType==DatabaseType.MsSql ) {
                string commandText=File.ReadAllText(Path.Combine(appDataFolder,@"Cylerio\Media Server\Data\SQLServer_CreateAndFillTables.sql"));
                // Needs a Database=...; pair with a trailing semicolon; without one the name is
                // empty and the bracketed name in the script is replaced by an empty string.
                string dbName=new Regex(".*Database=([^;]*);",RegexOptions.IgnoreCase).Match(dbInfo.ConnectionString).Groups[1].Value;
                commandText=commandText.Replace("[MediaServer_v11]",dbName);
                using( var dbContext=CreateDbContext() ) {
                    // Splits on lines holding only GO, ignoring case, because GO is a batch
                    // separator for SQL tools rather than SQL; each non-blank batch runs as its
                    // own command.
                    string[] x=Regex.Split(commandText,@"^\s*GO\s*$",RegexOptions.IgnoreCase|RegexOptions.Multiline);
                    foreach( string command in x ) {
                        if( command.Trim()!="" ) {
                            using( var dbCom=dbContext.CreateDbCommand(command) ) {
                                dbCom.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
            if( dbInfo.DatabaseType==DatabaseType.MySql ) {
                string commandText=File.ReadAllText(Path.Combine(appDataFolder,@"Cylerio\Media Server\Data\MySql_CreateAndFillTables.sql"));
                using( var dbContext=CreateDbContext() ) {
                    // The MySql script is sent as a single command text, not split into batches.
                    using( var dbCom=dbContext.Connection.CreateCommand() )
                    {
                        dbCom.CommandText=commandText;
                        dbCom.ExecuteNonQuery();
                    }
                }
            }
        }
        /// <summary>
        /// Checks for the key first so reruns don't add a second row; an existing row keeps its
        /// value even if it differs from the one given.
        /// </summary>
        private static void InsertNewMainConfiguration(DbContext dbContext,string key,string value,bool encrypted=false) {
            if( !MainConfiguration.KeyExists(key,dbContext) ) {
                MainConfiguration.Insert(new DTO.MainConfiguration {Key=key,Value=value,Encrypted=encrypted},dbContext);
            }
        }
    }
}
