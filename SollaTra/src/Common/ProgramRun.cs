using LorsaNex;
using LorsaNex.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SollaTra.Common
{
    /// <summary>
    /// A run of the program over the selected files, as MainPage starts it: the chosen folders
    /// are scanned, each selected file goes through its own ExcelReader, and the totals, the log
    /// and the errors are gathered for the error window.
    /// </summary>
    public class ProgramRun
    {
        public int filesProcessed { get; private set; }
        public int numberOfSubstitutions { get; private set; }
        public int numberOfImageSubstitutions { get; private set; }
        public int documentPropertyChanges { get; private set; }
        public int connectionStringChanges { get; private set; }
        public int numberOfErrors { get; private set; }
        /// <summary>
        /// The hyperlinks met in the documents.
        /// </summary>
        public List<GofrMessages> hyperlinks { get; } = new List<GofrMessages>();

        /// <summary>
        /// The extensions of the file types chosen in the settings.
        /// </summary>
        public static List<string> fileTypes(localSettings settings)
        {
            Util._customDocsInput = settings.customTypes;
            List<string> types = new List<string>();
            if (settings.CBword) types.AddRange(Util._AllwordDocs);
            if (settings.CBexcel) types.AddRange(Util._AllexcelDocs);
            if (settings.CBpowerPoint) types.AddRange(Util._AllpptDocs);
            if (settings.CBvisio) types.AddRange(Util._AllvisioDocs);
            if (settings.CBpdf) types.AddRange(Util._pdfdocs);
            if (settings.CBrtf) types.AddRange(Util._rtfdocs);
            if (settings.CBtext) types.AddRange(Util._textDocs);
            if (settings.CBcustom) types.AddRange(Util._customDocs);
            return types.Distinct().ToList();
        }

        /// <summary>
        /// Makes the selected files of each folder in use the files of the chosen types found in
        /// it (in its subfolders too when the settings say so): the walk unmarks the entries it
        /// finds, and those of the folder still marked after it are dropped. A folder whose walk
        /// fails keeps its entries, and the errors are logged.
        /// </summary>
        public static void scanFolders(localSettings settings, IEnumerable<Folders> folders, ObservableCollection<specificFilesSelected> files)
        {
            List<string> types = fileTypes(settings);
            foreach (Folders folder in folders.Where(f => f.useFolder).ToList())
            {
                foreach (specificFilesSelected file in files.Where(f => f.FolderId == folder.Id)) file.removeFile = true;
                WalkDirectoryTreeDLL walk = new WalkDirectoryTreeDLL(folder.folder, settings.CBfolderDepth, types, files, settings.ignoreTemporaryFiles, folder.Id, 0);
                walk.startReading();
                walk._errors.ForEach(error => OFDRerrors.error_handler(error));
                foreach (specificFilesSelected file in files.Where(f => f.FolderId == folder.Id && f.removeFile && walk._errors.Count == 0).ToList()) files.Remove(file);
            }
        }

        /// <summary>
        /// Looks for the Office Compatibility Pack converters, which convert old binary documents
        /// when they are installed.
        /// </summary>
        public static void findOfficeConverters()
        {
            List<string> folders = new[] { Environment.SpecialFolder.ProgramFilesX86, Environment.SpecialFolder.ProgramFiles }
                .Select(f => Environment.GetFolderPath(f)).Where(f => !string.IsNullOrEmpty(f))
                .SelectMany(f => new[] { "Office12", "Office14", "Office15", "Office16", "root\\Office16" }.Select(o => Path.Combine(f, "Microsoft Office", o))).ToList();
            Func<string, string> find = exe => folders.Select(f => Path.Combine(f, exe)).FirstOrDefault(File.Exists) ?? "";
            Util.MSOCword = find("Wordconv.exe");
            Util.MSOCexcel = find("Excelcnv.exe");
            Util.MSOCpowerPoint = find("Ppcnvcom.exe");
            Util.WordCompatibilityPackInstalled = Util.MSOCword.Length > 0;
        }

        /// <summary>
        /// Processes every selected file (overwriting it, or into the output folder) and writes a
        /// log line for each into logFile. The work is spread over as many readers at once as the
        /// settings' process efficiency gives for this machine.
        /// </summary>
        public async Task run(localSettings settings, List<parameters> textChanges, List<parameters> documentChanges, List<xmlBySchemaCategory> catalogue,
            List<parameters> connectionChanges, List<parameters> fontChanges, List<Folders> folders, IEnumerable<specificFilesSelected> files, string logFile)
        {
            Util._cancelAllThreads = false;
            bool overwrite = !settings.CBoverrideoutputDirectory;
            string backupDirectory = Path.Combine(string.IsNullOrEmpty(settings.BackupDirectory) ? Path.Combine(createDatabaseConnection.userFilePath, "Backups") : settings.BackupDirectory,
                DateTime.Now.ToString("yyyyMMdd-HHmmss"));
            object lockObject = new object();
            int workers = Math.Max(1, (int)(Environment.ProcessorCount * settings.ProcessEfficiency));
            using (SemaphoreSlim slots = new SemaphoreSlim(workers))
            using (StreamWriter log = new StreamWriter(logFile, true, new System.Text.UTF8Encoding(true)))
            {
                List<Task> tasks = new List<Task>();
                foreach (specificFilesSelected file in files.Where(f => f.useFile).ToList())
                {
                    await slots.WaitAsync();
                    if (Util._cancelAllThreads)
                    {
                        slots.Release();
                        break;
                    }
                    tasks.Add(Task.Run(async () =>
                    {
                        try
                        {
                            List<GofrMessages> messages = new List<GofrMessages>();
                            ExcelReader reader = new ExcelReader(log, settings, textChanges, file, overwrite, lockObject, backupDirectory, documentChanges, catalogue,
                                connectionChanges, fontChanges, folders, messages);
                            await reader.readExcelFile();
                            lock (this)
                            {
                                filesProcessed++;
                                numberOfSubstitutions += reader.numberOfSubstitutions;
                                numberOfImageSubstitutions += reader.numberOfImageSubstitutions;
                                documentPropertyChanges += reader.documentPropertyChanges;
                                connectionStringChanges += reader.connectionStringChanges;
                                numberOfErrors += reader.numberOfErrors;
                                hyperlinks.AddRange(messages);
                            }
                        }
                        catch (Exception e)
                        {
                            lock (this) numberOfErrors++;
                            OFDRerrors.error_handler_long(string.Format("{0} {1}", file.path, e.Message), e);
                        }
                        finally
                        {
                            slots.Release();
                        }
                    }));
                }
                await Task.WhenAll(tasks);
            }
            lock (Util.tempFileList)
            {
                foreach (string temp in Util.tempFileList.Where(File.Exists).ToList())
                {
                    try { File.Delete(temp); } catch (IOException) { }
                }
                Util.tempFileList.Clear();
            }
        }
    }
}
