/*
 * Opens the per-user settings database as an Entity Framework context. When the file is missing or
 * an overwrite is forced, it first creates the database from the clean template shipped in the
 * startup folder. On the initial-startup call it also copies the template to the user folder and
 * compares the dbVersion rows of both databases. When they differ, it carries local settings,
 * parameters, folders and selected files into that copy, renames the old file aside and puts the
 * copy in its place. Every step reports through the errorHandler delegate, and failures are logged
 * rather than thrown.
 */
using LorsaNex.Common;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace LorsaNex
{
    public static class createDatabaseConnection
    {
        /// <summary>
        /// Public, so it can be read after a call; it is empty until the first call sets it at the
        /// start of the method.
        /// </summary>
        public static string userFilePath = "";

        /// <summary>
        /// Returns an open context, or null when the first template copy fails or the later swap
        /// cannot reopen the file. With InitialStartup false it skips the environment log lines and
        /// the whole version check, and only makes sure the file exists before opening it.
        /// </summary>
        public static settingsDBEntities getSettingsDatabaseConnection(string applicationStartupPath, string dbName, errorHandler Errorhandler, bool forceDBOverwrite, bool writeLog, string sharedDatabase, bool InitialStartup = true)
        {
            string dbFileLocation = "";
            settingsDBEntities ret = null;
            try
            {
                if (InitialStartup)
                {
                    // Errorhandler takes a message, an exception and a stack trace; plain log
                    // lines pass null for the last two.
                    Errorhandler(string.Format("Version : {0}", Environment.OSVersion.Version), null, null);
                    Errorhandler(string.Format("Plantform : {0}", Environment.OSVersion.Platform), null, null);
                    Errorhandler(string.Format("Startup Path : {0}", applicationStartupPath), null, null);
                }
                string configFilePath = "";
                string cleanDB = Path.Combine(applicationStartupPath, "CleanDB.sdf");
                userFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Seltevan,LLC");
                if (!Directory.Exists(userFilePath))
                {
                    Directory.CreateDirectory(userFilePath);
                }
                // This folder is only created; the old databases moved aside below go into
                // userFilePath itself.
                string backups = string.Format(@"{0}\Backups\", userFilePath);
                if (!Directory.Exists(backups))
                {
                    Directory.CreateDirectory(backups);
                }
                configFilePath = Path.Combine(userFilePath, dbName);
                // Only the folder of the shared path is checked, not the file. If the folder
                // exists but the file does not, the template is copied there below. If the folder
                // is missing or the path cannot be parsed, the per-user file named dbName is used.
                if (!string.IsNullOrEmpty(sharedDatabase))
                {
                    try
                    {
                        configFilePath = sharedDatabase;
                        if (!Directory.Exists(Path.GetDirectoryName(sharedDatabase)))
                        {
                            configFilePath = Path.Combine(userFilePath, dbName);
                        }
                    }
                    catch (Exception)
                    {
                        configFilePath = Path.Combine(userFilePath, dbName);
                    }
                }
                // A scratch copy of the template, opened and filled during the version check and
                // deleted before the method returns.
                string cleanDBUser = Path.Combine(userFilePath, "CleanDB.sdf");
                System.Configuration.Configuration configuration = GetDllConfiguration(Assembly.GetCallingAssembly());
                ConnectionStringSettings connectionstring = configuration.ConnectionStrings.ConnectionStrings[0];

                ConnectionStringSettings connection = ConfigurationManager.ConnectionStrings["settingsDBEntities"];
                if (InitialStartup)
                {
                    Errorhandler(userFilePath, null, null);
                }

                // With no file yet, or with forceDBOverwrite set, the template replaces the
                // target. A forced overwrite first moves any existing file aside under a name with
                // no extension.
                if (!File.Exists(configFilePath) || forceDBOverwrite)
                {
                    if (File.Exists(configFilePath) && forceDBOverwrite)
                    {
                        // The name uses hour, minute, second and millisecond, so a second
                        // overwrite in the same minute does not meet the first backup.
                        string newDBFile = Path.Combine(userFilePath, string.Format("SeltevanExcelDB{0}{1}{2}{3}", DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond));
                        File.Move(configFilePath, newDBFile);
                    }
                    try
                    {
                        // A failed copy leaves no database to open, so no context is returned.
                        File.Copy(cleanDB, configFilePath, true);
                        Errorhandler(string.Format("Database overwritten: {0}", configFilePath), null, null);
                    }
                    catch (Exception ex)
                    {
                        Errorhandler(string.Format("Could not pverwrite settings db: {0}", ex.Message), ex, new StackTrace(true));
                        Errorhandler(string.Format("Settings database overwrite failed: {0}", configFilePath), null, null);
                        return null;
                    }
                }

                {
                    dbFileLocation = configFilePath;
                    // The connection string names only the file; the model and the SQL Server
                    // Compact provider come from the settingsDBEntities constructor.
                    ret = new settingsDBEntities(string.Format(@"Data Source={0};Persist Security Info=False;", dbFileLocation));
                    if (InitialStartup)
                    {
                        Errorhandler(string.Format("Database opened: {0}", dbFileLocation), null, null);
                        try
                        {
                            // Rows are written only into this copy, never into the template in the
                            // startup folder. If the copy fails, the error is logged and the
                            // method goes on with whatever file is at cleanDBUser.
                            File.Copy(cleanDB, cleanDBUser, true);
                            Errorhandler(string.Format("Clean DB Database copied to local: {0}", cleanDBUser), null, null);
                        }
                        catch (Exception ex)
                        {
                            Errorhandler(string.Format("Could not copy clean to clean: {0}", ex.Message), ex, new StackTrace(true));
                        }

                        settingsDBEntities context = new settingsDBEntities(string.Format(@"Data Source={0};Persist Security Info=False;", cleanDBUser));
                        Errorhandler(string.Format("Clean Database opened: {0}", cleanDBUser), null, null);

                        // Only the first dbVersion row of each database takes part in the
                        // comparison.
                        dbVersion oldVersion = ret.dbVersion.FirstOrDefault();
                        dbVersion cleanVersion = context.dbVersion.FirstOrDefault();
                        Errorhandler(string.Format("Clean Version: {0} ExistingVersion: {1} ", cleanVersion.version, oldVersion.version), null, null);

                        localSettings newLocalSettings = null;
                        List<parameters> newParameters = null;
                        List<Folders> lFolders = null;
                        List<specificFilesSelected> lFiles = null;

                        // Equal versions carry nothing. The scratch copy is then only disposed and
                        // deleted below, and the existing database is returned as opened.
                        if (cleanVersion.version != oldVersion.version)
                        {
                            try
                            {
                                // Rows are read through raw SQL as dynamic objects, not through
                                // the entity sets. LorsaNexUtil then maps them onto the entity
                                // types before they are added to the template copy.
                                List<dynamic> ls = ret.DynamicListFromSql("select * from localSettings", new Dictionary<string, dynamic>() { { "a", true }, { "b", true } }).ToList();
                                List<dynamic> newParams = ret.DynamicListFromSql("select * from parameters", new Dictionary<string, dynamic>() { { "a", true }, { "b", true } }).ToList();

                                if (ls != null && ls.Count > 0)
                                {
                                    // Only the first localSettings row is carried over.
                                    newLocalSettings = LorsaNexUtil.UpdateLocalSettingsFromDictionary(ls[0]);
                                    // Identity insert is switched on the template context, which
                                    // saves the rows.
                                    context.Database.ExecuteSqlCommand("SET IDENTITY_INSERT localSettings ON");
                                    context.localSettings.Add(newLocalSettings);
                                    context.SaveChanges();
                                    Errorhandler("Local settings preserved successfully.", null, null);
                                    context.Database.ExecuteSqlCommand("SET IDENTITY_INSERT localSettings OFF");
                                }
                                if (newParams != null && newParams.Count > 0)
                                {
                                    newParameters = new List<parameters>();
                                    foreach (dynamic od in newParams)
                                    {
                                        newParameters.Add(LorsaNexUtil.UpdateParametersFromDictionary(od));
                                    }
                                    context.Database.ExecuteSqlCommand("SET IDENTITY_INSERT parameters ON");
                                    context.parameters.AddRange(newParameters);
                                    context.SaveChanges();
                                    Errorhandler("parameters preserved successfully.", null, null);
                                    context.Database.ExecuteSqlCommand("SET IDENTITY_INSERT parameters OFF");
                                }

                                // handle folders
                                lFolders = ret.Folders.SqlQuery("SELECT * from Folders").ToList();
                                // The folders get new ids in the template; the carried files follow them.
                                Dictionary<int, Folders> foldersByOldId = lFolders.ToDictionary(f => f.Id);
                                // A duplicate Id among the folders makes the ToDictionary call
                                // above throw, which goes to the catch below and keeps the old
                                // database.
                                if (lFolders != null && lFolders.Count > 0)
                                {
                                    context.Database.ExecuteSqlCommand("SET IDENTITY_INSERT Folders ON");
                                    context.Folders.AddRange(lFolders);
                                    context.SaveChanges();
                                    Errorhandler("Folders preserved successfully.", null, null);
                                    context.Database.ExecuteSqlCommand("SET IDENTITY_INSERT Folders OFF");
                                }

                                lFiles = ret.specificFilesSelected.SqlQuery("SELECT * from specificFilesSelected").ToList();
                                if (lFiles != null && lFiles.Count > 0)
                                {
                                    // Each file whose FolderId matches a carried folder takes that
                                    // folder's Id as saved in the template. For example, a file
                                    // with FolderId 7 gets whatever Id the folder that had Id 7
                                    // now holds. Files pointing at no carried folder keep their
                                    // FolderId.
                                    foreach (specificFilesSelected file in lFiles.Where(f => foldersByOldId.ContainsKey(f.FolderId))) file.FolderId = foldersByOldId[file.FolderId].Id;
                                    context.Database.ExecuteSqlCommand("SET IDENTITY_INSERT specificFilesSelected ON");
                                    context.specificFilesSelected.AddRange(lFiles);
                                    context.SaveChanges();
                                    Errorhandler("Files preserved successfully.", null, null);
                                    context.Database.ExecuteSqlCommand("SET IDENTITY_INSERT specificFilesSelected OFF");
                                }
                            }
                            catch (Exception ex)
                            {
                                Errorhandler(string.Format("Could not preserve old settings db: {0}", ex.Message), ex, new StackTrace(true));
                                // The old database keeps the user's rows; the template is not swapped in.
                                context.Dispose();
                                File.Delete(cleanDBUser);
                                // This return skips the shared cleanup after the version branch,
                                // which is why the dispose and delete are done just above.
                                return ret;
                            }
                            try
                            {
                                // Both contexts are closed before the files are moved and copied
                                // below, so neither still holds a database file open. A failure
                                // here is only logged.
                                ret.Dispose();
                                ret = null;
                                context.Dispose();
                            }
                            catch (Exception ex)
                            {
                                Errorhandler(string.Format("Could not close connection on old db: {0}", ex.Message), ex, new StackTrace(true));
                            }
                            // The old file is kept under a time-based name in the user folder. If
                            // the move fails, the copy below overwrites the file in place.
                            if (File.Exists(configFilePath))
                            {
                                try
                                {
                                    // Same hour-minute-second-millisecond naming as the forced
                                    // overwrite above.
                                    string newDBFile = Path.Combine(userFilePath, string.Format("SeltevanExcelDB{0}{1}{2}{3}", DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond));
                                    File.Move(configFilePath, newDBFile);
                                }
                                catch (Exception ex)
                                {
                                    Errorhandler(string.Format("Could not move old settings db: {0}", ex.Message), ex, new StackTrace(true));
                                }
                            }
                            try
                            {
                                // cleanDBUser holds the carried rows. The plain template from the
                                // startup folder is used only when that copy is gone, and then
                                // none of the old rows survive.
                                if (File.Exists(cleanDBUser))
                                {
                                    File.Copy(cleanDBUser, configFilePath, true);
                                }
                                else
                                {
                                    File.Copy(cleanDB, configFilePath, true);
                                }
                                // dbFileLocation equals configFilePath here. If the copy throws,
                                // ret stays null from the disposal step and null is returned.
                                ret = new settingsDBEntities(string.Format(@"Data Source={0};Persist Security Info=False;", dbFileLocation));
                                Errorhandler(string.Format("New clean db version detected, overwriting existing: {0}", configFilePath), null, null);

                            }
                            catch (Exception ex)
                            {
                                Errorhandler(string.Format("Could not copy 1: {0}", ex.Message), ex, new StackTrace(true));
                            }
                        }
                        try
                        {
                            // The template copy is released and removed on every first-call
                            // path, whether or not a swap happened.
                            context.Dispose();
                            // After a swap this removes only the scratch file, because its
                            // contents were already copied to configFilePath.
                            File.Delete(cleanDBUser);
                        }
                        catch (Exception e1)
                        {
                            Errorhandler(string.Format("Could not delete local clean db: {0}", e1.Message), e1, new StackTrace(true));
                        }
                        Errorhandler(string.Format("DB version checked, Local Clean DB Database removed: {0}", cleanDBUser), null, null);
                        if (writeLog)
                        {
                            Errorhandler(dbFileLocation, null, null);
                        }
                        return ret;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other exception ends the method here. ret is returned as it stood: null if
                // the failure came before the context was opened.
                Errorhandler(ex.Message, ex, new StackTrace(true));
            }
            // Also reached when InitialStartup is false; the context opened above is then returned
            // without a version check.
            return ret;
        }
        /// <summary>
        /// Reads the config file kept next to the given assembly, named after it with a ".config"
        /// suffix.
        /// </summary>
        public static System.Configuration.Configuration GetDllConfiguration(Assembly targetAsm)
        {
            ExeConfigurationFileMap exeConfigurationFileMap = new ExeConfigurationFileMap();
            // For an assembly loaded from LorsaNex.dll, this names LorsaNex.dll.config in the same
            // folder.
            string filename = targetAsm.Location + ".config";
            exeConfigurationFileMap.ExeConfigFilename = filename;

            // ConfigurationUserLevel.None reads that file alone, without per-user overrides.
            return System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(exeConfigurationFileMap, ConfigurationUserLevel.None);

        }
    }

}
