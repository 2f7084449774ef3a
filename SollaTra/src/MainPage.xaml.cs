/*
 * Runs the main window. On load it opens the settings database, reads the settings and parameters,
 * and sorts the parameters into four lists by type. It also loads the folders and selected files
 * and sets the summary texts. The buttons open owned, non-modal windows that read and change this
 * instance's public collections and `localSettings`. A run first checks the output folder, then
 * saves, clears errors and rescans the folders. It then hands copies of every list to `ProgramRun`
 * and reports its counters. Closing the window saves only when the database was opened.
 */
using LorsaNex;
using LorsaNex.Common;
using SollaTra.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SollaTra
{
    /// <summary>
    /// The main window: it opens the settings database, holds what the dialogs read and write,
    /// is the owner every dialog is given, and runs the processing.
    /// </summary>
    public partial class MainPage : Window
    {
        // parameters.type of each list of changes
        public const string TextCategory = "text";
        /// <summary>
        /// These values are matched against `parameters.type` in `Window_Loaded`, and `saveAll`
        /// uses them to upsert a category. They are also passed to the `DocumentProperties` and
        /// `Fonts` windows, so one `DocumentProperties` class serves both the property list and the
        /// connection-string list.
        /// </summary>
        public const string DocumentPropertiesCategory = "documentproperties";
        public const string FontsCategory = "fonts";
        public const string ConnectionStringsCategory = "connectionstrings";

        /// <summary>
        /// Wraps `OFDRerrors.error_handler`. It is given to `SettingsDataAccess.open` and called
        /// when the run throws.
        /// </summary>
        public errorHandler _errorHandler = new errorHandler(OFDRerrors.error_handler);
        /// <summary>
        /// Stays null if opening fails in `Window_Loaded`; `Window_Closing` checks this before
        /// saving.
        /// </summary>
        public SettingsDataAccess _mydb;

        /// <summary>
        /// Null until `Window_Loaded` reads it, which is why `setStep4visibility` returns early
        /// while it is null.
        /// </summary>
        public localSettings localSettings { get; set; }

        /// <summary>
        /// These start empty and are replaced by new instances in `Window_Loaded`, so any reference
        /// taken before loading still points to the discarded empty collection.
        /// </summary>
        public ObservableCollection<parameters> _textParameters = new ObservableCollection<parameters>();
        public ObservableCollection<parameters> _documentSettings = new ObservableCollection<parameters>();
        public ObservableCollection<parameters> _fontParameters = new ObservableCollection<parameters>();
        public ObservableCollection<parameters> _connectionStringsParameters = new ObservableCollection<parameters>();
        public ObservableCollection<Folders> _listOfFolders { get; set; } = new ObservableCollection<Folders>();
        public ObservableCollection<specificFilesSelected> _listOfSpecificFilesSelected { get; set; } = new ObservableCollection<specificFilesSelected>();
        public List<xmlBySchemaCategory> _xmlPropertyChangeList = new List<xmlBySchemaCategory>();

        // The values read from the documents by the Document Properties and Fonts windows.
        public List<DocumentPropertyChanges> _documentPropertyOldValuesByFile = new List<DocumentPropertyChanges>();
        public List<DocumentPropertyChanges> _DocumentPropertyFontChanges = new List<DocumentPropertyChanges>();
        public List<UniquePropertyList> _uniquePropertyList = new List<UniquePropertyList>();
        public List<UniquePropertyList> _uniqueConnectionString = new List<UniquePropertyList>();
        public AsyncObservableCollection<UniquePropertyList> _uniqueFonts = new AsyncObservableCollection<UniquePropertyList>();

        /// <summary>
        /// How many of the files are selected for the run.
        /// </summary>
        public int _filesSelected = 0;

        public MainPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Everything below depends on the database. If it cannot be opened, the method stops after
        /// the message, leaving `localSettings` null and the lists empty.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _mydb = SettingsDataAccess.open(AppDomain.CurrentDomain.BaseDirectory, _errorHandler);
            if (_mydb == null)
            {
                TBmessage.Text = "The settings database could not be opened.";
                return;
            }
            localSettings = _mydb.loadSettings();
            List<parameters> parameters = _mydb.loadParameters();
            // For example, a parameter whose type is "fonts" lands only in `_fontParameters`; a
            // type matching none of the four constants ends up in no list.
            _textParameters = new ObservableCollection<parameters>(parameters.Where(p => p.type == TextCategory));
            _documentSettings = new ObservableCollection<parameters>(parameters.Where(p => p.type == DocumentPropertiesCategory));
            _fontParameters = new ObservableCollection<parameters>(parameters.Where(p => p.type == FontsCategory));
            _connectionStringsParameters = new ObservableCollection<parameters>(parameters.Where(p => p.type == ConnectionStringsCategory));
            _listOfFolders = new ObservableCollection<Folders>(_mydb.loadFolders());
            _listOfSpecificFilesSelected = new ObservableCollection<specificFilesSelected>(_mydb.loadSelectedFiles());
            _xmlPropertyChangeList = _mydb.getXmlBySchemaCategory();
            Util._customDocsInput = localSettings.customTypes;
            ProgramRun.findOfficeConverters();
            // True only on Windows with Word's COM class "Word.Application" registered.
            Registration._wordInstalled = OperatingSystem.IsWindows() && Type.GetTypeFromProgID("Word.Application") != null;
            DGparameters.ItemsSource = _textParameters;
            // This is set after every collection has been replaced, so the bindings pick up the
            // loaded instances rather than the empty ones.
            DataContext = this;
            displayFileCountMessage();
            setDocumentPropertiesMessage();
            setFontChangesMessage();
            setActiveStatus();
            setStep4visibility();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_mydb != null)
            {
                saveAll();
            }
        }

        /// <summary>
        /// Only the text parameters are upserted here. The custom document types are copied back
        /// into `localSettings` before `saveSettings`, so an edit to `Util._customDocsInput` is
        /// kept.
        /// </summary>
        private void saveAll()
        {
            localSettings.customTypes = Util._customDocsInput;
            _mydb.upsertMultipleParameters(_textParameters.ToList(), TextCategory);
            _mydb.saveSettings();
        }

        /// <summary>
        /// Making this window the owner keeps the child above it. `Show` does not block, so the
        /// caller goes on at once and several dialogs can be open together.
        /// </summary>
        private T open<T>(T window) where T : Window
        {
            window.Owner = this;
            window.Show();
            return window;
        }

        public void BTaddFolderClicked(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog() { SelectedPath = localSettings.lastInputDirectory ?? "" };
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            // The match is an exact string comparison, so picking the same path again reuses the
            // stored folder instead of adding a duplicate.
            Folders folder = _listOfFolders.FirstOrDefault(f => f.folder == dialog.SelectedPath);
            if (folder == null)
            {
                folder = new Folders() { folder = dialog.SelectedPath, useFolder = true };
                _mydb.writeFolder(folder);
                _listOfFolders.Add(folder);
            }
            localSettings.InputFolder = dialog.SelectedPath;
            localSettings.lastInputDirectory = dialog.SelectedPath;
            // Only the picked folder is scanned here. The files found go into the shared
            // selection, which is written back to the database and then invalidates the image
            // plan.
            ProgramRun.scanFolders(localSettings, new[] { folder }, _listOfSpecificFilesSelected);
            _mydb.writeSelectedFilesList(_listOfSpecificFilesSelected);
            displayFileCountMessage();
            resetImages();
            setUIVisibility();
        }

        public void BTselectFilesClicked(object sender, RoutedEventArgs e) => open(new SelectSpecificFiles2(this));

        public void BTdocumentPropertiesClicked(object sender, RoutedEventArgs e) => open(new DocumentProperties(this, DocumentPropertiesCategory));

        public void BTconnectionStringsClicked(object sender, RoutedEventArgs e) => open(new DocumentProperties(this, ConnectionStringsCategory));

        public void BTfontsClicked(object sender, RoutedEventArgs e) => open(new Fonts(this, FontsCategory));

        public void BTglobalFontsClicked(object sender, RoutedEventArgs e) => open(new FontAndSize(this));

        public void BTimagesClicked(object sender, RoutedEventArgs e) => open(new ImageChanges(this));

        public void BToptionsClicked(object sender, RoutedEventArgs e) => open(new Options(this));

        public void BTocrClicked(object sender, RoutedEventArgs e) => open(new OCRoptions(this));

        /// <summary>
        /// Ticking "Convert to PDF" asks for the watermark; PDFWatermark's Cancel unticks it.
        /// </summary>
        public void CBconvertToPdfClicked(object sender, RoutedEventArgs e)
        {
            // The checkbox binding has already updated `ConvertToPdf`, so the watermark window
            // opens only when the box has just been ticked. Unticking it only refreshes the
            // summary.
            if (localSettings.ConvertToPdf) open(new PDFWatermark(this));
            setStep4visibility();
        }

        public void BTexcelChartsClicked(object sender, RoutedEventArgs e) => open(new ExtractExcelImageGraphsSettings(this));

        public void BTsettingsClicked(object sender, RoutedEventArgs e) => open(new ErrorWindow(BTsettings, this));

        public void BTregisterClicked(object sender, RoutedEventArgs e) => open(new Register(this));

        public void BToutputFolderClicked(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog() { SelectedPath = localSettings.lastOutputDirectory ?? "" };
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            localSettings.OutputFolder = dialog.SelectedPath;
            localSettings.lastOutputDirectory = dialog.SelectedPath;
            setStep4visibility();
        }

        public void BTaddParameterClicked(object sender, RoutedEventArgs e)
        {
            // The new parameter is written to the database before it joins the list the grid
            // shows.
            parameters parameter = LorsaNexUtil.createDefaultParameter(TextCategory, true);
            _mydb.writeMultipleParameter(parameter);
            _textParameters.Add(parameter);
        }

        public void BTdeleteParameterClicked(object sender, RoutedEventArgs e)
        {
            // The delete button's `Tag` carries the parameter id. If no parameter has that id,
            // nothing is deleted.
            parameters parameter = _textParameters.FirstOrDefault(p => p.id == Convert.ToInt32(((Button)sender).Tag));
            if (parameter == null) return;
            _mydb.deleteMultipleParameter(parameter);
            _textParameters.Remove(parameter);
        }

        /// <summary>
        /// Find texts with blanks at their ends are offered for fixing first (FixTrailingBlanks);
        /// then the run goes over the selected files and the error window shows its outcome.
        /// </summary>
        public void BTrunClicked(object sender, RoutedEventArgs e)
        {
            // Collects find texts that differ from their trimmed form. For example, " total" is
            // listed and "total" is not; null and empty texts are skipped.
            List<string> blanks = _textParameters.Where(p => !string.IsNullOrEmpty(p.TextToFind) && p.TextToFind != p.TextToFind.Trim()).Select(p => p.TextToFind).ToList();
            if (blanks.Count == 0)
            {
                runAll();
                return;
            }
            FixTrailingBlanks fix = new FixTrailingBlanks(blanks) { Owner = this };
            fix.returnValue += answer =>
            {
                // Answer "0" cancels the run and "1" trims every find text first. Any other answer
                // runs with the blanks kept.
                if (answer == "0") return;
                if (answer == "1")
                {
                    foreach (parameters p in _textParameters) p.TextToFind = p.TextToFind.Trim();
                }
                // `BeginInvoke` queues the run on the dispatcher instead of starting it inside the
                // dialog's event handler.
                Dispatcher.BeginInvoke(new Action(runAll));
            };
            fix.ShowDialog();
        }

        private async void runAll()
        {
            // Overriding the output directory needs a folder; without one the run stops before
            // anything is saved or scanned.
            if (localSettings.CBoverrideoutputDirectory && string.IsNullOrEmpty(localSettings.OutputFolder))
            {
                TBmessage.Text = "Please choose an output folder.";
                return;
            }
            // Run stays disabled until processing ends, including when the run throws, because the
            // exception is caught below.
            BTrun.IsEnabled = false;
            // The settings and text parameters are saved before the folders are rescanned, so the
            // database matches what this run uses.
            saveAll();
            OFDRerrors.clear_errors();
            ProgramRun.scanFolders(localSettings, _listOfFolders, _listOfSpecificFilesSelected);
            _mydb.writeSelectedFilesList(_listOfSpecificFilesSelected);
            displayFileCountMessage();
            TBmessage.Text = string.Format("Processing {0} files...", _filesSelected);
            ProgramRun run = new ProgramRun();
            // The file name carries the time down to the second; two runs started in the same
            // second share one log name.
            string log = Path.Combine(createDatabaseConnection.userFilePath, string.Format("SollaTra log {0:yyyy-MM-dd HHmmss}.csv", DateTime.Now));
            try
            {
                // `ToList` hands the run copies, so adding to or removing from the shared
                // collections while it runs does not change its lists.
                await run.run(localSettings, _textParameters.ToList(), _documentSettings.ToList(), _xmlPropertyChangeList, _connectionStringsParameters.ToList(), _fontParameters.ToList(),
                    _listOfFolders.ToList(), _listOfSpecificFilesSelected.ToList(), log);
            }
            catch (Exception ex)
            {
                // The error goes to the shared handler; the counters below are still shown for
                // whatever the run reached.
                _errorHandler(ex.Message, ex, new System.Diagnostics.StackTrace(true));
            }
            TBmessage.Text = string.Format("{0} files processed: {1} substitutions, {2} images, {3} document properties, {4} connection strings, {5} errors. Log: {6}",
                run.filesProcessed, run.numberOfSubstitutions, run.numberOfImageSubstitutions, run.documentPropertyChanges, run.connectionStringChanges, run.numberOfErrors, log);
            BTrun.IsEnabled = true;
            open(new ErrorWindow(BTsettings, this));
        }

        public void BTcancelClicked(object sender, RoutedEventArgs e)
        {
            // Only raises the shared flag; nothing here resets it.
            Util._cancelAllThreads = true;
        }

        /// <summary>
        /// Shows what the run will do with its output, from the current settings.
        /// </summary>
        public async Task setStep4visibility()
        {
            // `Task.Delay(0)` is already complete, so the await does not yield and the rest runs
            // synchronously on the caller's thread.
            await Task.Delay(0);
            if (localSettings == null) return;
            List<string> steps = new List<string>();
            // For example, with overriding off and PDF on with an empty watermark, the text reads
            // "The original files are overwritten, also converted to PDF."
            steps.Add(localSettings.CBoverrideoutputDirectory ? string.Format("Output to {0}", string.IsNullOrEmpty(localSettings.OutputFolder) ? "(no folder chosen)" : localSettings.OutputFolder) : "The original files are overwritten");
            if (localSettings.ConvertToPdf) steps.Add(string.IsNullOrEmpty(localSettings.PDFWatermark) ? "also converted to PDF" : string.Format("also converted to PDF with the watermark \"{0}\"", localSettings.PDFWatermark));
            if (!string.IsNullOrEmpty(localSettings.ExcelGraphsImageDirectory)) steps.Add(string.Format("Excel charts exported to {0}", localSettings.ExcelGraphsImageDirectory));
            if (localSettings.ReplaceHeader || localSettings.ReplaceFooter || localSettings.RemoveHeader || localSettings.RemoveFooter) steps.Add("headers and footers changed");
            if (localSettings.ReplaceVB) steps.Add("VBA code changed");
            TBstep4.Text = string.Join(", ", steps) + ".";
            // The Run button's state is recalculated with every summary change.
            setUIVisibility();
        }

        public void setDocumentPropertiesMessage()
        {
            // An entry counts if it has either a find text or a replacement text.
            TBdocumentProperties.Text = string.Format("{0} document property changes", _documentSettings.Count(p => !string.IsNullOrEmpty(p.TextToFind) || !string.IsNullOrEmpty(p.TextToReplace)));
        }

        public void setFontChangesMessage()
        {
            // Only entries with a replacement font count, whatever they find.
            TBfontChanges.Text = string.Format("{0} font changes", _fontParameters.Count(p => !string.IsNullOrEmpty(p.TextToReplace)));
        }

        public void displayFileCountMessage()
        {
            // For example, 10 listed files with 7 ticked give `_filesSelected` = 7 and the text "7
            // of 10 files selected".
            _filesSelected = _listOfSpecificFilesSelected.Count(f => f.useFile);
            TBfileCount.Text = string.Format("{0} of {1} files selected", _filesSelected, _listOfSpecificFilesSelected.Count);
        }

        /// <summary>
        /// The image plan belongs to the files it was made for; a new selection starts without one.
        /// </summary>
        public void resetImages()
        {
            resetImagesOnly();
        }

        public void resetImagesOnly()
        {
            // Fresh empty lists; because `Images` is then empty, `ImageChanges` reads the pictures
            // again the next time it loads.
            Util.Images = new List<ImageClass>();
            Util.RelationXrefs = new List<ImageRelatioshipXref>();
            Util.OfficeDocsWithImageChanges = new List<string>();
        }

        public void setUIVisibility()
        {
            // Run is enabled when at least one file is ticked or one folder is in use; with both
            // lists empty it stays disabled.
            BTrun.IsEnabled = _listOfSpecificFilesSelected.Any(f => f.useFile) || _listOfFolders.Any(f => f.useFolder);
        }

        public void setActiveStatus()
        {
            // Any registration id above zero counts as registered.
            Title = Registration._PGregistrationid > 0 ? "SollaTra" : "SollaTra - Trial version";
        }
    }
}
