using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace LorsaNex
{
    /// <summary>
    /// The settings database as the program uses it (MainPage._mydb): opens it through
    /// createDatabaseConnection and reads and writes its tables through settingsDBEntities. The
    /// windows call it from worker threads too, so every call holds the context's lock.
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
            lock (_context)
            {
                localSettings settings = _context.localSettings.FirstOrDefault();
                if (settings == null)
                {
                    settings = Common.LorsaNexUtil.createDefaultSettings();
                    _context.localSettings.Add(settings);
                    save();
                }
                return settings;
            }
        }

        public List<parameters> loadParameters()
        {
            lock (_context) return _context.parameters.ToList();
        }

        public List<Folders> loadFolders()
        {
            lock (_context) return _context.Folders.ToList();
        }

        public List<specificFilesSelected> loadSelectedFiles()
        {
            lock (_context) return _context.specificFilesSelected.ToList();
        }

        public List<xmlBySchemaCategory> getXmlBySchemaCategory()
        {
            lock (_context) return _context.xmlBySchemaCategory.ToList();
        }

        /// <summary>
        /// Writes every change of the loaded rows, localSettings included.
        /// </summary>
        public void saveSettings()
        {
            lock (_context) save();
        }

        /// <summary>
        /// Stores a new parameter row, which gets its id, or the changes of a stored one.
        /// </summary>
        public Task writeMultipleParameter(parameters parameter)
        {
            lock (_context)
            {
                track(_context.parameters, parameter, parameter.id);
                save();
            }
            return Task.CompletedTask;
        }

        public void deleteMultipleParameter(parameters parameter)
        {
            lock (_context)
            {
                parameters stored = _context.parameters.Find(parameter.id);
                if (stored != null)
                {
                    _context.parameters.Remove(stored);
                    save();
                }
            }
        }

        public Task deleteMultipleParametersbytype(string type)
        {
            lock (_context)
            {
                _context.parameters.RemoveRange(_context.parameters.Where(p => p.type == type).ToList());
                save();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Makes the stored rows of the type the list: new rows are added (and get their ids),
        /// changed ones written, and stored rows the list no longer holds deleted.
        /// </summary>
        public Task upsertMultipleParameters(List<parameters> list, string type)
        {
            lock (_context)
            {
                List<parameters> kept = list.Select(p => track(_context.parameters, p, p.id)).ToList();
                _context.parameters.RemoveRange(_context.parameters.Where(p => p.type == type).ToList().Where(p => !kept.Contains(p)));
                save();
            }
            return Task.CompletedTask;
        }

        public Task DeleteDocumentPropertyChangesForCategory(string category)
        {
            lock (_context)
            {
                _context.DocumentPropertyChanges.RemoveRange(_context.DocumentPropertyChanges.Where(p => p.category == category).ToList());
                save();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Stores a catalogue row, such as a custom property found in a document.
        /// </summary>
        public void writeXmlBySchemaCategory(xmlBySchemaCategory row)
        {
            lock (_context)
            {
                _context.xmlBySchemaCategory.Add(row);
                save();
            }
        }

        /// <summary>
        /// Removes the custom properties (custom.xml) found for the category from the catalogue.
        /// </summary>
        public void deleteCusomXmlSchemaByCategory(string category)
        {
            lock (_context)
            {
                _context.xmlBySchemaCategory.RemoveRange(_context.xmlBySchemaCategory.Where(p => p.category == category && p.type == "custom.xml").ToList());
                save();
            }
        }

        public Task writeSelectedFile(int id, bool useFile)
        {
            lock (_context)
            {
                specificFilesSelected stored = _context.specificFilesSelected.Find(id);
                if (stored != null)
                {
                    stored.useFile = useFile;
                    save();
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Writes the use flags (and any other change) of the listed files.
        /// </summary>
        public void reloadSelectedFilesList(ObservableCollection<specificFilesSelected> list)
        {
            lock (_context)
            {
                foreach (specificFilesSelected file in list.ToList())
                {
                    track(_context.specificFilesSelected, file, file.Id);
                }
                save();
            }
        }

        /// <summary>
        /// Makes the stored selected files the list.
        /// </summary>
        public void writeSelectedFilesList(ObservableCollection<specificFilesSelected> list)
        {
            lock (_context)
            {
                List<specificFilesSelected> kept = list.ToList().Select(f => track(_context.specificFilesSelected, f, f.Id)).ToList();
                _context.specificFilesSelected.RemoveRange(_context.specificFilesSelected.ToList().Where(f => !kept.Contains(f)));
                save();
            }
        }

        /// <summary>
        /// Stores a new input folder, which gets its id.
        /// </summary>
        public void writeFolder(Folders folder)
        {
            lock (_context)
            {
                _context.Folders.Add(folder);
                save();
            }
        }

        /// <summary>
        /// Removes the folder and the selected files found in it.
        /// </summary>
        public void deleteFolderById(int id)
        {
            lock (_context)
            {
                _context.specificFilesSelected.RemoveRange(_context.specificFilesSelected.Where(f => f.FolderId == id).ToList());
                Folders folder = _context.Folders.Find(id);
                if (folder != null) _context.Folders.Remove(folder);
                save();
            }
        }

        /// <summary>
        /// The tracked row for the entity: the entity itself, added when it is new, or the stored
        /// row with its key, given the entity's values. Find looks at the tracked rows first.
        /// </summary>
        private T track<T>(DbSet<T> set, T entity, int id) where T : class
        {
            if (_context.Entry(entity).State != EntityState.Detached) return entity;
            T stored = id == 0 ? null : set.Find(id);
            if (stored == null)
            {
                set.Add(entity);
                return entity;
            }
            _context.Entry(stored).CurrentValues.SetValues(entity);
            return stored;
        }

        private void save()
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
