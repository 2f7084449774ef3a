using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

namespace LorsaNex
{
    /// <summary>
    /// The settings database as the program uses it (MainPage._mydb): opens it through
    /// createDatabaseConnection and reads and writes its tables through settingsDBEntities.
    /// </summary>
    public class SettingsDataAccess
    {
        /// <summary>
        /// The file name of the user database in the per-user folder.
        /// </summary>
        public const string DatabaseName = "SeltevanExcelDB.sdf";

        public settingsDBEntities _context;
        private errorHandler _errorHandler;

        public SettingsDataAccess(settingsDBEntities context, errorHandler Errorhandler)
        {
            _context = context;
            _errorHandler = Errorhandler;
        }

        /// <summary>
        /// Opens (or creates, or upgrades) the user database from the template CleanDB.sdf in
        /// applicationStartupPath. Returns null when no database could be opened.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SettingsDataAccess open(string applicationStartupPath, errorHandler Errorhandler, bool forceDBOverwrite = false, string sharedDatabase = "")
        {
            settingsDBEntities context = createDatabaseConnection.getSettingsDatabaseConnection(applicationStartupPath, DatabaseName, Errorhandler, forceDBOverwrite, false, sharedDatabase);
            return context == null ? null : new SettingsDataAccess(context, Errorhandler);
        }

        /// <summary>
        /// The first localSettings row; a database without one gets the defaults.
        /// </summary>
        public localSettings loadSettings()
        {
            localSettings settings = _context.localSettings.FirstOrDefault();
            if (settings == null)
            {
                settings = Common.LorsaNexUtil.createDefaultSettings();
                _context.localSettings.Add(settings);
                saveSettings();
            }
            return settings;
        }

        public List<parameters> loadParameters()
        {
            return _context.parameters.ToList();
        }

        public List<Folders> loadFolders()
        {
            return _context.Folders.ToList();
        }

        public List<specificFilesSelected> loadSelectedFiles()
        {
            return _context.specificFilesSelected.ToList();
        }

        public List<xmlBySchemaCategory> getXmlBySchemaCategory()
        {
            return _context.xmlBySchemaCategory.ToList();
        }

        /// <summary>
        /// Writes every change of the loaded rows, localSettings included.
        /// </summary>
        public void saveSettings()
        {
            try
            {
                _context.SaveChanges();
            }
            catch (Exception ex)
            {
                _errorHandler(string.Format("Could not save settings: {0}", ex.Message), ex, new StackTrace(true));
            }
        }
    }
}
