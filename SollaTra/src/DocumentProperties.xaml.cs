/*
 * Lets the user inspect the metadata of the selected files for one category (document properties
 * or connection strings) and build the list of find/replace parameters that the main page stores
 * and applies. PageLoaded starts processFilesReadMetadata, which runs one background task per used
 * file to fill the main page's old-value list, numbers those records, and merges them into a
 * unique-value list; LoadScreen then builds the per-file grid. All working data lives on MainPage:
 * _docSettings and _localIniquePropertyList resolve to one of two main page collections by
 * _inputCategory, so the constructor must set _mainPage and _inputCategory before anything reads
 * them. The static Util._cancelAllThreads flag is polled by the loading loops and reset at the
 * start of each load. On closing, saveWorkBEforeExisting folds the quick-update fields into
 * parameters with TextToFind ".*" and upserts the whole list; CSV/xlsx import and CSV export use
 * the same parameter collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using System.Text;
using Microsoft.VisualBasic.FileIO;
using System.IO.Compression;
using LorsaNex.Common;
using SollaTra.Common;
using System.IO;
using System.Windows.Threading;

namespace SollaTra
{
    /// <summary>
    /// Interaction logic for DocumentProperties.xaml
    /// </summary>
    public partial class DocumentProperties : Window, INotifyPropertyChanged
    {

        public ObservableCollection<LorsaNex.parameters> _bindingParameters;
        /// <summary>
        /// Chooses which main page collections the window works on: compared with
        /// MainPage.ConnectionStringsCategory and DocumentPropertiesCategory, stamped as the type
        /// of new parameters, and used to filter the old-value records by category.
        /// </summary>
        public string _inputCategory;
        /// <summary>
        /// Holds the values of the quick-update fields. PageLoaded fills it from the quick-update
        /// parameters, the reset, load and clean paths blank it, and deletions in the grid write
        /// back into it.
        /// </summary>
        DocumentPropertiesQuickUpdate _docpropquickupdate;
        MainPage _mainPage;
        private ICollectionView _docSettingsView2 { get; set; }
        /// <summary>
        /// WPF hands back one shared default view per collection, so a filter set on that view
        /// through any binding (as PageLoaded does through the grid's ItemsSource) is the filter
        /// seen here.
        /// </summary>
        private ICollectionView _docSettingsView
        {
            get
            {
                return CollectionViewSource.GetDefaultView(_docSettings);
            }

        }
        private ObservableCollection<LorsaNex.parameters> _docSettingsLocal { get; set; }
        /// <summary>
        /// acess main page list of paremeters
        /// </summary>
        public ObservableCollection<LorsaNex.parameters> _docSettings
        {
            // Has no storage of its own: each read returns the main page's live collection, so
            // rows added or removed here are the main page's rows and outlive the window. The
            // connection strings category maps to _connectionStringsParameters, and every other
            // category maps to _documentSettings.
            get { return _inputCategory == MainPage.ConnectionStringsCategory ? _mainPage._connectionStringsParameters : _mainPage._documentSettings; }
            set
            {
                _docSettings = value;
            }
        }

        public List<LorsaNex.Common.UniquePropertyList> _localIniquePropertyList
        {
            // Routed the same way as _docSettings. The setter writes back to the main page field,
            // so replacing the list in processFilesReadMetadata replaces the main page's list for
            // that category.
            get { return _inputCategory == MainPage.ConnectionStringsCategory ? _mainPage._uniqueConnectionString : _mainPage._uniquePropertyList; }
            set
            {
                if (_inputCategory == MainPage.ConnectionStringsCategory) _mainPage._uniqueConnectionString = value;
                else _mainPage._uniquePropertyList = value;
            }
        }

        public DocumentPropertiesQuickUpdate docpropquickupdate
        {
            get { return _docpropquickupdate; }
            set { _docpropquickupdate = value; }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no handler attached PropertyChanged is null, and the call does nothing.
        /// </summary>
        protected void UpdateProperty(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Replaced by a new Grid on every initializeFileSelectorGrid call. LoadScreen and
        /// ReturnToDocumentList place whatever grid is current into SVbyfileorproperty.
        /// </summary>
        public Grid _fileSelectorGrid = new Grid();

        public Grid _documentPropertiesGrid = new Grid();
        /// <summary>
        /// Set by the template import when the row cap for unregistered use stops the read, so a
        /// warning shows once the import finishes.
        /// </summary>
        public bool _forceMessageToUser = false;
        public Grid _documentListForPropertyGrid = new Grid();
        /// <summary>
        /// Path of the file whose properties are shown, taken from the Tag of the clicked Show
        /// Metadata button and matched against each record's fileName.
        /// </summary>
        public string _currentFileForProperties = "";

        /// <summary>
        /// Deferred-action flags. LoadScreen checks both after a load, so an export or clean
        /// requested before the data exists runs once loading reaches that point.
        /// </summary>
        bool _exportMetadata = false;
        bool _cleanMetadata = false;
        /// <summary>
        /// Starts true, so the first close always upserts. Text edits set it to true again, and a
        /// successful template import sets it to false because the database already matches the
        /// collection by then.
        /// </summary>
        public bool _amIdirty = true;

        public bool _enableDisable = true;
        public bool _cancelProcessingVisibility = false;
        /// <summary>
        /// Raises change notifications for both names, because CancelProcessingVisibilityReverse
        /// has no field of its own and its bindings refresh only when this setter announces it.
        /// </summary>
        public bool CancelProcessingVisibility
        {
            get { return _cancelProcessingVisibility; }
            set
            {
                _cancelProcessingVisibility = value;
                UpdateProperty("CancelProcessingVisibility");
                UpdateProperty("CancelProcessingVisibilityReverse");
            }
        }

        /// <summary>
        /// Derived from _cancelProcessingVisibility, so its empty setter only satisfies two-way
        /// bindings.
        /// </summary>
        public bool CancelProcessingVisibilityReverse
        {
            get { return !_cancelProcessingVisibility; }
            set { }
        }
        public Visibility _visibilityForDataDisplayingTabs = Visibility.Collapsed;
        /// <summary>
        /// Like CancelProcessingVisibility, it notifies the reverse property as well, since that
        /// value is computed from the same field.
        /// </summary>
        public Visibility VisibilityForDataDisplayingTabs
        {
            get { return _visibilityForDataDisplayingTabs; }
            set
            {
                _visibilityForDataDisplayingTabs = value;
                UpdateProperty("VisibilityForDataDisplayingTabs");
                UpdateProperty("VisibilityForDataDisplayingTabsReverse");
            }
        }

        public Visibility VisibilityForDataDisplayingTabsReverse
        {
            // Only Collapsed maps to Visible. Visible and Hidden both map to Collapsed.
            get { return _visibilityForDataDisplayingTabs == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed; }
            set { }
        }
        
        public string _messageText = "";
        public string messageText
        {
            get { return _messageText; }
            set
            {
                _messageText = value;
                UpdateProperty("messageText");
            }
        }

        /// <summary>
        /// Raises its own notification inline rather than through UpdateProperty, with the same
        /// result.
        /// </summary>
        public bool enableDisable
        {
            get { return _enableDisable; }
            set
            {
                _enableDisable = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("enableDisable"));
            }
        }

        public bool _progressBarIndeterminate = false;
        public bool progressBarIndeterminate
        {
            get { return _progressBarIndeterminate; }
            set
            {
                _progressBarIndeterminate = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("progressBarIndeterminate"));
            }
        }


        /// <summary>
        /// Stores the main page and category before anything else, because every collection
        /// accessor dereferences them. Only the connection strings category changes the title; any
        /// other value keeps the title set in XAML.
        /// </summary>
        public DocumentProperties(MainPage mainPage, string inputCategory)
        {
            InitializeComponent();

            _mainPage = mainPage;
            _inputCategory = inputCategory;
            if (_inputCategory == MainPage.ConnectionStringsCategory) Title = "Connection Strings";

            // Clears the main page's changed-file flag for this session of the window.
            _mainPage.localSettings.SpecificFileWasChanged = false;

            docpropquickupdate = new DocumentPropertiesQuickUpdate();

        }

        /// <summary>
        /// Loaded handler. The one-millisecond delay yields to the dispatcher so the window can
        /// render before the heavy work starts. It resets the cancel flag left by an earlier run,
        /// hides the drill-down controls, and sets DataContext to the window so XAML bindings
        /// resolve against these properties.
        /// </summary>
        public async void PageLoaded(object sender, RoutedEventArgs e)
        {
            await Task.Delay(1);

            Util._cancelAllThreads = false;

            BTreturntodocumentlist.Visibility = System.Windows.Visibility.Collapsed;
            TBfilenameforproperties.Visibility = System.Windows.Visibility.Collapsed;
            BTreturnToUniquePropertyList.Visibility = System.Windows.Visibility.Collapsed;
            TBpropertyInfo.Visibility = System.Windows.Visibility.Collapsed;
            SPoperations.Visibility = Visibility.Collapsed;
            this.DataContext = this;
            messageText = "";
            
            // Reads metadata at once only for fewer than 200 used files: with 150 the read starts,
            // while with 200 the window shows an empty file grid and a blank parameter row and
            // waits for the load button. The read task is not awaited, so the grid setup below
            // runs while the read is paused at its awaits.
            if (_mainPage._listOfSpecificFilesSelected.Where(p => p.useFile == true).Count() < 200)
            {
                processFilesReadMetadata();
            }
            else
            {
                initializeFileSelectorGrid();
                insertBlankRow();
                LoadScreen();
            }

            // Hooked here rather than in the constructor, so the save-on-close runs only for a
            // window that finished loading.
            this.Closing += new System.ComponentModel.CancelEventHandler(multipleParameterEntry_Closing);

            // The grid shows the live parameter collection, and the filter hides quick-update
            // rows, which are edited through the quick-update fields instead.
            DGfindreplacesettings.ItemsSource = _docSettings;

            var vw = CollectionViewSource.GetDefaultView(DGfindreplacesettings.ItemsSource);
            vw.Filter = new Predicate<object>(FilterByQuickUpdate);

            // Each number is an XmlSchemaId. The same numbers appear in setUpQuickUpdateParameters
            // and updatequickupdatefiels, so a field moves between the model and the parameter
            // list only while all three places use the same id.
            docpropquickupdate.Company = setQuickUpdateParameter(3);
            docpropquickupdate.Author = setQuickUpdateParameter(13);
            docpropquickupdate.Lastmodifiedby = setQuickUpdateParameter(5);
            docpropquickupdate.Manager = setQuickUpdateParameter(14);
            docpropquickupdate.Title = setQuickUpdateParameter(11);
            docpropquickupdate.Tags = setQuickUpdateParameter(9);
            docpropquickupdate.Categories = setQuickUpdateParameter(8);
            docpropquickupdate.Status = setQuickUpdateParameter(50);
            docpropquickupdate.Subject = setQuickUpdateParameter(10);
            docpropquickupdate.Hyperlinkbase = setQuickUpdateParameter(49);
            docpropquickupdate.Datecreated = setQuickUpdateParameterDate(6);
            docpropquickupdate.Datemodified = setQuickUpdateParameterDate(7);
            // The two date flags come from the entireCellMustMatch value of the date parameters,
            // which updateQuickParameter uses to carry the checkbox state.
            docpropquickupdate.SetDateCreatedAsFileDate = setQuickUpdateParameterBool(6);
            docpropquickupdate.SetDateModifiedAsFileDate = setQuickUpdateParameterBool(7);

            // FindResource throws when the key is missing, and the empty catch makes the flashing
            // animation optional.
            try
            {
                Storyboard flashButton = (Storyboard)this.FindResource("FlashButton");
                flashButton.Begin();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true for rows the view keeps. A null item is dropped, and a parameter marked
        /// QuickUpdate is hidden.
        /// </summary>
        private bool FilterByQuickUpdate(object parameter)
        {
            if (parameter == null)
                return false;

            var employee = parameter as LorsaNex.parameters;
            return !employee.QuickUpdate;
        }


         /// <summary>
         /// Takes the first quick-update parameter with that schema id and parses its
         /// TextToReplace. Values are stored as UTC by setUpQuickUpdateParameters, so they are
         /// turned back to local time for the date picker. A missing parameter or unparseable text
         /// yields null.
         /// </summary>
         private DateTime? setQuickUpdateParameterDate(int i)
        {
            DateTime? x = null;
            LorsaNex.parameters p = _docSettings.Where(o => o.XmlSchemaId == i && o.QuickUpdate == true).FirstOrDefault();
            if (p != null)
            {
                DateTime d;
                if (DateTime.TryParse(p.TextToReplace, out d))
                {
                    x = d.ToLocalTime();
                }
            }
            return x;
        }

        /// <summary>
        /// Returns the flag of the first matching quick-update parameter, or false when there is
        /// none.
        /// </summary>
        private bool setQuickUpdateParameterBool(int i)
        {
            bool x = false;
            LorsaNex.parameters p = _docSettings.Where(o => o.XmlSchemaId == i && o.QuickUpdate == true).FirstOrDefault();
            if (p != null)
            {
                return p.entireCellMustMatch;
            }
            return x;
        }

            /// <summary>
            /// Returns an empty string when no quick-update parameter exists for the id, so the
            /// bound field shows blank rather than null.
            /// </summary>
            private string setQuickUpdateParameter(int i)
        {
            
            LorsaNex.parameters p = _docSettings.Where(o => o.XmlSchemaId == i && o.QuickUpdate == true).FirstOrDefault();
            if (p != null)
                return p.TextToReplace;
            else
                return "";
        }

       
        /// <summary>
        /// Creates, updates or removes the quick-update parameter for one schema id. A non-empty
        /// value is stored as TextToReplace with TextToFind ".*" and RegExpFind true, a pattern
        /// that matches any existing value. An empty value deletes the parameter, so a cleared
        /// field leaves no substitution behind.
        /// </summary>
        private void updateQuickParameter(int i, string val, bool useDateAsystemDate = false)
        {
            
            try
            {
                // Only the first quick-update parameter for the id is touched. Non-quick
                // parameters with the same id are left alone.
                LorsaNex.parameters p = _docSettings.Where(o => o.XmlSchemaId == i && o.QuickUpdate == true).FirstOrDefault();
                if (!string.IsNullOrEmpty(val))
                {
                    if (p == null)
                    {
                        // The new parameter goes into the collection but not into the database
                        // here. It reaches the database through the upsert in
                        // saveWorkBEforeExisting, which calls this method just before.
                        p = LorsaNex.Common.LorsaNexUtil.createDefaultParameter(_inputCategory, true);
                        p.RegExpFind = true;
                        p.TextToFind = ".*";
                        p.XmlSchemaId = i;
                        p.TextToReplace = val;
                        p.QuickUpdate = true;
                        // Carries the set-as-file-date checkbox for the date properties, and is
                        // false for all the text fields.
                        p.entireCellMustMatch = useDateAsystemDate;

                        _docSettings.Add(p);
                    }
                    else
                    {
                        p.TextToFind = ".*";
                        p.RegExpFind = true;
                        p.QuickUpdate = true;
                        p.TextToReplace = val;
                        p.entireCellMustMatch = useDateAsystemDate;
                    }
                }
                else //remove
                {
                    if (p != null)
                    {
                        _docSettings.Remove(p);
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Failures are reported through the main page handler, and the remaining fields
                // are still processed by the caller.
                _mainPage._errorHandler.Invoke(string.Format("updatequickParameter: {0}", ex.Message), ex, new System.Diagnostics.StackTrace(true));
            }
        }


        private void  setUpQuickUpdateParameters()
        {
            // The quick-update fields are document properties; connection strings have none.
            if (_inputCategory != MainPage.DocumentPropertiesCategory) return;
            // Each text field maps to the same schema id used when PageLoaded filled the model.
            // Empty fields remove their parameter.
            updateQuickParameter(3, QUcompany.Text);
            updateQuickParameter(13, QUAuthor.Text);
            updateQuickParameter(5, QUlastmodifiedby.Text);
            updateQuickParameter(14, QUmanager.Text);
            updateQuickParameter(11, QUtitle.Text);
            updateQuickParameter(9, QUtags.Text);
            updateQuickParameter(8, QUcategories.Text);
            updateQuickParameter(50, QUStatus.Text);
            updateQuickParameter(10, QUSubject.Text);
            updateQuickParameter(49, QUhyperlinkabase.Text);

            try
            {
                if (QUdatecreated.SelectedDate != null)
                {
                    // The picked date is converted to UTC and formatted with the "K" specifier,
                    // which writes the UTC marker, so setQuickUpdateParameterDate can parse it
                    // back and convert it to local time.
                    string d = Convert.ToDateTime(QUdatecreated.SelectedDate).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssK");
                    // IsChecked.Value throws when the checkbox is in the indeterminate state. The
                    // surrounding empty catch then skips storing this date.
                    updateQuickParameter(6, d, CBdatecreated.IsChecked.Value);
                }
            }
            catch (Exception)
            {
            }

            try
            {
                if (QUdatemodified.SelectedDate != null)
                {
                    string d = Convert.ToDateTime(QUdatemodified.SelectedDate).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssK");
                    updateQuickParameter(7, d, CBdatemodified.IsChecked.Value);
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Only sets the shared flag. The loops in processFilesReadMetadata, LoadScreen and
        /// updateMessageToUser read it between steps and stop or clear their results.
        /// </summary>
        private async void cancelProcessing(object sender, RoutedEventArgs e)
        {
            await Task.Delay(0);
            Util._cancelAllThreads = true;
            messageText = "Cancelling process - please wait a sec...";
        }


        /// <summary>
        /// Reads the metadata of every used file, unless records for this category are already
        /// held, and then builds the screen. It disables the controls for the duration and restores
        /// them at the end whether the load succeeded, failed or was cancelled.
        /// </summary>
        public async Task processFilesReadMetadata()
        {
            await Task.Delay(1);
            enableDisable = false;
            CancelProcessingVisibility = true;
            try
            {
                PBprogress.IsIndeterminate = false;
                PBprogress.Minimum = 0;
                // The bar counts finished read tasks, one per used file.
                PBprogress.Maximum = _mainPage._listOfSpecificFilesSelected.Where(p => p.useFile == true).Count();
                PBprogress.Value = 0;
                messageText = "Loading by document...";
                int x = 0;
                int y = 0;
                initializeFileSelectorGrid();
                SollaTra.Common.Util._cancelAllThreads = false;
                TabItems.Visibility = System.Windows.Visibility.Collapsed;
                TBfilenameforproperties.Visibility = System.Windows.Visibility.Visible;
                int numberOfTasksStarted = 0;
                int howManyToStart = 0;

                // Reads only when the main page holds no records for this category. Reopening the
                // window after a load reuses those records and goes straight to LoadScreen;
                // resetFiles and loadFiles remove them to force a new read.
                if (_mainPage._documentPropertyOldValuesByFile.Where(p => p.category == _inputCategory).Count() == 0)
                {
                    // Starts a fresh unique list through the setter, so the main page's list is
                    // replaced as well.
                    _localIniquePropertyList = new List<LorsaNex.Common.UniquePropertyList>();
                    List<Task> processDocumentsTask = new List<Task>();
                    DateTime begin = DateTime.Now;
                    // Starts one background task per file. Each task passes the shared record list
                    // to Util.readOfficeDocProperties. The one-millisecond await between starts
                    // lets the UI repaint the progress, counting finished tasks in x and running
                    // ones in y.
                    foreach (LorsaNex.specificFilesSelected sfs in _mainPage._listOfSpecificFilesSelected.Where(p => p.useFile == true))
                    {
                        await Task.Delay(1);
                        x = processDocumentsTask.Where(p => p.IsCompleted == true).Count();
                        y = processDocumentsTask.Where(p => p.Status == TaskStatus.Running).Count();

                        PBprogress.Value = x;
                        // The total shown comes from _mainPage._filesSelected, not from the
                        // progress maximum.
                        if (!Util._cancelAllThreads) messageText = string.Format("Processed {0} of {1} elapsed Min: {2} Sec: {3} Threads: {4}", PBprogress.Value, _mainPage._filesSelected, (DateTime.Now - begin).Minutes, (DateTime.Now - begin).Seconds, y);

                        Task task = Task.Factory.StartNew(() =>
                        {
                            Util.readOfficeDocProperties(sfs, _mainPage._documentPropertyOldValuesByFile, _inputCategory, _mainPage._xmlPropertyChangeList, _mainPage._mydb, _mainPage.localSettings.IgnoreCompatibilityPack);

                        });
                        processDocumentsTask.Add(task);
                        numberOfTasksStarted++;
                        // A cancel seen after a start discards everything read so far and starts
                        // no more tasks. Tasks already started are not awaited.
                        if (Util._cancelAllThreads)
                        {
                            _mainPage._documentPropertyOldValuesByFile = new List<LorsaNex.DocumentPropertyChanges>();
                            break;
                        }

                    }

                    if (!Util._cancelAllThreads)
                    {
                        // Polls the tasks until all have finished or a cancel arrives, yielding
                        // one millisecond per pass to keep the window responsive.
                        while (processDocumentsTask.Any(p => p.IsCompleted == false) && !Util._cancelAllThreads)
                        {
                            x = processDocumentsTask.Where(p => p.IsCompleted == true).Count();
                            y = processDocumentsTask.Where(p => p.Status == TaskStatus.Running).Count();
                            PBprogress.Value = x;
                            if (!Util._cancelAllThreads)
                            {
                                await Task.Delay(1);
                                messageText = string.Format("Processed {0} of {1} elapsed Min: {2} Sec: {3} Threads: {4}", PBprogress.Value, _mainPage._filesSelected, (DateTime.Now - begin).Minutes, (DateTime.Now - begin).Seconds, y);
                            }
                        }

                        //write out all the data
                        PBprogress.Value = 0;
                        // The bar is rescaled from files to records for the numbering pass.
                        PBprogress.Maximum = _mainPage._documentPropertyOldValuesByFile.Count();
                        x = 0;
                        await Task.Delay(1);

                        messageText = "Data processed, loading screen, give me one more sec...";
                        if (!Util._cancelAllThreads)
                        {
                            // Numbers this category's records from zero in list order; the third
                            // record gets Id 2. showPropertiesForFile writes these ids into button
                            // tags, and updatefindreplace_Click looks the records up by them, so
                            // ids are only valid after this pass.
                            foreach (LorsaNex.DocumentPropertyChanges dpc in _mainPage._documentPropertyOldValuesByFile.Where(p => p.category == _inputCategory))
                            {
                                await Task.Delay(1);
                                dpc.Id = x;
                                if (Util._cancelAllThreads) break;
                                x++;
                                PBprogress.Value = x;
                                // The status text is refreshed only every 50 records, at 50, 100
                                // and so on, to limit UI updates.
                                if (x % 50 == 0) messageText = string.Format("Loading metadata values into memory: {0} of {1}", x, PBprogress.Maximum);
                                // Records whose schema id has no entry in the schema list add
                                // nothing to the unique list.
                                LorsaNex.xmlBySchemaCategory xmlbyschema = _mainPage._xmlPropertyChangeList.FirstOrDefault(p => p.Id == dpc.XmlSchemaId);
                                if (xmlbyschema != null)
                                {
                                    Util.createUniqueProperty(dpc.OldValue, xmlbyschema, _localIniquePropertyList, dpc.fileName, "");
                                }
                            }
                        }
                        
                    }
                    messageText = "Finalizing write operations...";
                    await Task.Delay(1);
                    // Passes the whole record list to Util.exportDocumentPropertiesByFile only
                    // when no cancel was seen. After a cancel the records are discarded, so the
                    // next open reads again.
                    if (!Util._cancelAllThreads)
                    {
                        Util.exportDocumentPropertiesByFile(_mainPage._documentPropertyOldValuesByFile);
                    }
                    else
                    {
                        _mainPage._documentPropertyOldValuesByFile = new List<LorsaNex.DocumentPropertyChanges>();
                    }
                }
                // Reached on both the cached and the fresh path. LoadScreen is async void, so this
                // method continues before the screen is fully built.
                LoadScreen();
            }

            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
                messageText = zError.Message;
            }

            // Runs after both success and failure. Rebinding the unique grid picks up the list
            // object created during this load.
            PBprogress.IsIndeterminate = false;
            PBprogress.Value = 0;
            CancelProcessingVisibility = false;
            DGuniquepropertylist.ItemsSource = _localIniquePropertyList;
            enableDisable = true;
        }


        /// <summary>
        /// Column 0 holds the Show Metadata buttons and column 1 the paths. Row 0 is the header.
        /// Each call starts a new grid.
        /// </summary>
        private void initializeFileSelectorGrid()
        {
            // A fresh grid replaces the previous one. RegisterControl moves the XAML name onto it,
            // because the old grid still holds that name.
            _fileSelectorGrid = new Grid();
            _fileSelectorGrid.Name = "GfileSelectorGrid";
            RegisterControl<Grid>(_fileSelectorGrid.Name, _fileSelectorGrid);

            CustomVisualControls.addColumnsToGrid(_fileSelectorGrid, 2, new List<GridLength> { new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto) });
            // Only the header row is created here. createRowByFile adds one 50-pixel row per file,
            // starting at row 1.
            CustomVisualControls.addRowsToGrid(_fileSelectorGrid, 1, new List<GridLength> { new GridLength(50, GridUnitType.Pixel) });
            CustomVisualControls.addTextBlockToGrid("File Name", _fileSelectorGrid, 0, 0, 0, 0, 1, 0, HorizontalAlignment.Left, VerticalAlignment.Center);
        }

        /// <summary>
        /// Builds the per-file grid from the used files when any records exist, then runs a pending
        /// export or clean. The message, tab visibility and grid placement happen even when nothing
        /// was loaded.
        /// </summary>
        private async void LoadScreen()
        {
            if (_mainPage._documentPropertyOldValuesByFile.Count() != 0)
            {
                messageText = "Initializing screen...";
                PBprogress.Value = 0;
                // Row numbering starts at 1 because row 0 is the header.
                int x = 1;
                if (!Util._cancelAllThreads)
                {
                    

                    foreach (LorsaNex.specificFilesSelected thisStorageFile in _mainPage._listOfSpecificFilesSelected.Where(p => p.useFile == true))
                    {
                        // Files for which GofrIo.Exists returns false get no row, and x does not
                        // advance, so rows stay contiguous. With files A, B and C where B is
                        // missing, A takes row 1 and C row 2.
                        if (!GofrIo.Exists(thisStorageFile.path))
                        {
                            continue;
                        }
                        //process files
                        await createRowByFile(thisStorageFile, x);
                        PBprogress.Value = x;
                        x++;

                    }
                }

                messageText = "Finishing up...";

                if (!Util._cancelAllThreads)
                {
                    PBprogress.Minimum = 0;
                    // The bar is rescaled to the size of this category's unique list.
                    PBprogress.Maximum = _localIniquePropertyList.Where(p => p.category == _inputCategory).Count();
                    PBprogress.Value = 0;
                }
                // Makes sure the parameter grid has at least one visible row before the tabs
                // appear.
                insertBlankRow();
                VisibilityForDataDisplayingTabs = Visibility.Visible;
            }
            updateMessageToUser(); ;
            TabItems.Visibility = System.Windows.Visibility.Visible;
            TBfilenameforproperties.Visibility = System.Windows.Visibility.Collapsed;
            SVbyfileorproperty.Content = _fileSelectorGrid;

            // These flags were set before a load was triggered, so the deferred export or clean
            // runs only once the data is on screen.
            if (_exportMetadata) exportMetadata();
            if (_cleanMetadata) cleanMetadata();

        }

        /// <summary>
        /// Drill-down from a unique value to the files that contain it. The button's Tag holds the
        /// unique entry's id, and the list view is swapped for a scrollable one-column list of file
        /// names.
        /// </summary>
        private void bt2_ShowFilesForPropertyClick(object sender, RoutedEventArgs e)
        {
            DGuniquepropertylist.Visibility = Visibility.Collapsed;
            BTreturnToUniquePropertyList.Visibility = Visibility.Visible;
            TBfilenameforproperties.Visibility = Visibility.Visible;
            _documentListForPropertyGrid = new Grid();
            _documentPropertiesGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            _documentListForPropertyGrid.Name = "GVdocumentPropertyGrid";
            RegisterControl<Grid>(_documentListForPropertyGrid.Name, _documentPropertiesGrid);
            Button bt = (Button)sender;
            int idForUniqueProperty = Convert.ToInt32(bt.Tag.ToString());
            LorsaNex.Common.UniquePropertyList upl = _localIniquePropertyList.FirstOrDefault(p => p.id == idForUniqueProperty);

            CustomVisualControls.addColumnsToGrid(_documentListForPropertyGrid, 1, new List<GridLength> { new GridLength(950, GridUnitType.Pixel) });

            int x = 0;
            TBpropertyInfo.Visibility = Visibility.Visible;
            // Blank values are shown as "[blank/empty]", and the plural suffix is dropped only for
            // exactly one file: 1 gives "file", 0 or 3 give "files".
            TBpropertyInfo.Text = string.Format("Property: {0},  Value: {1} is contained in {2} file{3}:", upl.displayLabel, string.IsNullOrEmpty(upl.OldValue) ? "[blank/empty]" : upl.OldValue, upl.fileNames.Count, upl.fileNames.Count==1? "" : "s");
            
            foreach (string thisfile in upl.fileNames)
            {
                CustomVisualControls.addRowsToGrid(_documentListForPropertyGrid, 1, new List<GridLength> { new GridLength(50, GridUnitType.Pixel) });

                // Shading uses the 0-based file index, so the first, third, fifth rows are shaded.
                if (x % 2 == 0)
                {
                    CustomVisualControls.addAlternativeRowShading(_documentListForPropertyGrid, _documentListForPropertyGrid.RowDefinitions.Count - 1, 1);
                }
                CustomVisualControls.addTextBlockToGrid(string.Format("{0}", thisfile), _documentListForPropertyGrid, 0, 0, 0, 0, 0, x, HorizontalAlignment.Left, VerticalAlignment.Center);
                x++;
            }
            
            SVfileList.Content = _documentListForPropertyGrid;
            SVfileList.Visibility = Visibility.Visible;
            SVfileList.CanContentScroll = true;
            // The list has a fixed height so it scrolls inside the tab instead of stretching the
            // window.
            SVfileList.Height = 410;
         
        }

        /// <summary>
        /// Appends one row for a file at row i. The one-millisecond yield lets the UI repaint
        /// between rows.
        /// </summary>
        public async Task createRowByFile(LorsaNex.specificFilesSelected thisStorageFile, int i)
        {
            await Task.Delay(1);
              CustomVisualControls.addRowsToGrid(_fileSelectorGrid, 1, new List<GridLength> { new GridLength(50, GridUnitType.Pixel) });
                // Odd row numbers are shaded. Since file rows start at 1, the first file row is
                // shaded.
                if (i % 2 != 0)
                {
                    CustomVisualControls.addAlternativeRowShading(_fileSelectorGrid, i, 2);
                }

            // The button's Tag carries the file path, which bt2_show_properties_click uses to
            // choose the records to show. Its name is built from the file's Id.
            CustomVisualControls.addButtonToGrid(_fileSelectorGrid, 5, 5, 10, 5, " Show Metadata ", string.Format("FILE{0}", thisStorageFile.Id), thisStorageFile.path, new RoutedEventHandler(bt2_show_properties_click), this, 0, i);
            LorsaNex.specificFilesSelected sfs = _mainPage._listOfSpecificFilesSelected.FirstOrDefault(p => p.path == thisStorageFile.path);
            CustomVisualControls.addTextBlockToGrid(thisStorageFile.path , _fileSelectorGrid, 0, 0, 0, 0, 1,i, HorizontalAlignment.Left, VerticalAlignment.Center);
        }

        /// <summary>
        /// Opens the per-file property view for the path stored in the clicked button's Tag.
        /// </summary>
        private void bt2_show_properties_click(object sender, RoutedEventArgs e)
        {
            BTreturntodocumentlist.Visibility = Visibility.Visible;
            TBfilenameforproperties.Visibility = Visibility.Visible;
            Button bt = (Button)sender;
            _currentFileForProperties = bt.Tag.ToString();
            showPropertiesForFile();
        }

        /// <summary>
        /// Rebuilds the property grid for _currentFileForProperties from scratch on each call, so
        /// toggling the hide-blank checkbox just calls it again. Columns are a 175-pixel button
        /// column, an auto-width label and a star-width value.
        /// </summary>
        private void showPropertiesForFile()
        {
            _documentPropertiesGrid = new Grid();
            _documentPropertiesGrid.Name = "GVdocumentProperties";
            RegisterControl<Grid>(_documentPropertiesGrid.Name, _documentPropertiesGrid);

            CustomVisualControls.addColumnsToGrid(_documentPropertiesGrid, 3, new List<GridLength> { new GridLength(175, GridUnitType.Pixel), new GridLength(250,GridUnitType.Auto), new GridLength(1,GridUnitType.Star) } );

            int i = 0;
            TBfilenameforproperties.Text = string.Format("Properties for: {0}", _currentFileForProperties);
            foreach (LorsaNex.DocumentPropertyChanges dpc in _mainPage._documentPropertyOldValuesByFile.Where(p=>p.fileName == _currentFileForProperties))
            {
                // Blank or whitespace-only values are skipped only while the hide checkbox is
                // ticked. OldValue is trimmed here, so a null value would throw.
                if ((string.IsNullOrEmpty(dpc.OldValue.Trim())) && (CBhidepropertieswithblankvalues.IsChecked == true))
                {
                    continue;
                }
                LorsaNex.xmlBySchemaCategory xml = _mainPage._xmlPropertyChangeList.FirstOrDefault(p => p.Id == dpc.XmlSchemaId);
                // Records with no matching schema entry are skipped without using up a row index,
                // keeping rows and shading contiguous.
                if (xml != null)
                {

                    CustomVisualControls.addRowsToGrid(_documentPropertiesGrid, 1, new List<GridLength> { new GridLength(50, GridUnitType.Pixel) });
                    if (i % 2 == 0)
                    {
                        CustomVisualControls.addAlternativeRowShading(_documentPropertiesGrid, _documentPropertiesGrid.RowDefinitions.Count - 1, 3);
                    }

                    Button updateFindReplaceBtn = new Button();
                    updateFindReplaceBtn.Click +=new RoutedEventHandler(updatefindreplace_Click);
                    // The UPDATE button's Tag holds the record Id assigned during loading.
                    // updatefindreplace_Click uses it to turn this value into a new find/replace
                    // parameter.
                    CustomVisualControls.addButtonToGrid(_documentPropertiesGrid, 0, 0, 0, 0, "UPDATE", string.Format("FR{0}", dpc.Id), dpc.Id.ToString(), new RoutedEventHandler(updatefindreplace_Click), this, 0, i);
                    CustomVisualControls.addTextBlockToGrid(string.Format("{0} ({1}):  ", xml.DisplayLabel.Trim(), xml.schema) , _documentPropertiesGrid, 0, 0, 0, 0, 1, i, HorizontalAlignment.Left, VerticalAlignment.Center);
                    CustomVisualControls.addTextBlockToGrid(string.IsNullOrEmpty(dpc.OldValue.Trim()) ? "The value for this property in this document is blank (empty)" : dpc.OldValue.Trim(), _documentPropertiesGrid, 0, 0, 0, 0, 2, i, HorizontalAlignment.Left, VerticalAlignment.Center);


                    i++;
                }
            }
           
               // Setting the content to null first forces the scroll viewer to drop the old grid
               // before the new one is placed.
               SVbyfileorproperty.Content = null;

              SVbyfileorproperty.Content = _documentPropertiesGrid;
              
              SVbyfileorproperty.InvalidateVisual();
        }

        /// <summary>
        /// WPF RegisterName throws when the name is already registered in the window's namescope,
        /// so any existing registration is removed first and the name then points at the new
        /// control.
        /// </summary>
        public void RegisterControl<T>(string textBoxName, T textBox)
        {
            if ((T)this.FindName(textBoxName) != null)
                this.UnregisterName(textBoxName);

            this.RegisterName(textBoxName, textBox);
        }
       
       
        /// <summary>
        /// isValid and errorMessage are never changed before the check, so the window closes, and
        /// Close raises Closing, whose handler saves the parameters.
        /// </summary>
        public void BTsaveandcloseClick(object sender, RoutedEventArgs e)
        {
            bool isValid = true;
            string errorMessage = "";
            enableDisable = false;
            enableDisable = true;
            if (!isValid)
            {
                MessageBox.Show(errorMessage, "Error", MessageBoxButton.OK);
            }
            else
                this.Close();
        }

        /// <summary>
        /// Full reset for this category: it blanks the quick-update fields, clears the parameters
        /// in memory and in the database, deletes the custom schemas, reloads the schema list, then
        /// reads metadata again.
        /// </summary>
        public async void resetFiles(object sender, RoutedEventArgs e)
        {
            try
            {
                await Task.Delay(1);
                enableDisable = true;
                Util._cancelAllThreads = false;

                //make sure all singleparties are deleted
                docpropquickupdate.Author = "";
                docpropquickupdate.Categories = "";
                docpropquickupdate.Company = "";
                docpropquickupdate.Hyperlinkbase = "";
                docpropquickupdate.Lastmodifiedby = "";
                docpropquickupdate.Manager = "";
                docpropquickupdate.Status = "";
                docpropquickupdate.Subject = "";
                docpropquickupdate.Tags = "";
                docpropquickupdate.Title = "";
                docpropquickupdate.Datecreated = null;
                docpropquickupdate.Datemodified = null;
                docpropquickupdate.SetDateCreatedAsFileDate = false;
                // The reset does not go through the model's filled-in values. Each field is
                // blanked so no quick-update parameter is recreated at the next save.
                docpropquickupdate.SetDateModifiedAsFileDate = false;

                _docSettings.Clear();
                await Task.Delay(1);
                await Task.Delay(1);
                await _mainPage._mydb.deleteMultipleParametersbytype(_inputCategory);
                await _mainPage._mydb.DeleteDocumentPropertyChangesForCategory(_inputCategory);
                _mainPage._mydb.deleteCusomXmlSchemaByCategory(_inputCategory);
                // The schema list is reloaded before the read, because the custom schemas just
                // deleted must no longer resolve for records or combo boxes.
                _mainPage._xmlPropertyChangeList = _mainPage._mydb.getXmlBySchemaCategory();
                // Only this category's records are removed. That is enough to make
                // processFilesReadMetadata read again, since it skips the read while any record
                // for the category remains.
                _mainPage._documentPropertyOldValuesByFile.RemoveAll(p => p.category == _inputCategory);
                // Awaited here, so the blank row and message steps run after the read's own steps
                // have finished.
                await processFilesReadMetadata();
                insertBlankRow();
                enableDisable = true;
                await _mainPage.setStep4visibility();

                updateMessageToUser();

            }
            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }

        }

        public async void loadFilesButtonClick(object sender, RoutedEventArgs e)
        {
            await loadFiles();
        }

        /// <summary>
        /// Like resetFiles, it clears quick-update fields, parameters and custom schemas, but it
        /// empties the whole old-value list for every category and keeps the current schema list.
        /// BTexportMetadata_Click also calls it to load data before an export.
        /// </summary>
        public async Task loadFiles()
        {
            try
            {
                
                enableDisable = true;
                SollaTra.Common.Util._cancelAllThreads = false;

                //make sure all singleparties are deleted
                docpropquickupdate.Author = "";
                docpropquickupdate.Categories = "";
                docpropquickupdate.Company = "";
                docpropquickupdate.Hyperlinkbase = "";
                docpropquickupdate.Lastmodifiedby = "";
                docpropquickupdate.Manager = "";
                docpropquickupdate.Status = "";
                docpropquickupdate.Subject = "";
                docpropquickupdate.Tags = "";
                docpropquickupdate.Title = "";
                docpropquickupdate.Datecreated = null;
                docpropquickupdate.Datemodified = null;
                docpropquickupdate.SetDateModifiedAsFileDate = false;
                docpropquickupdate.SetDateCreatedAsFileDate = false;


                _docSettings.Clear();
                _mainPage._documentPropertyOldValuesByFile.Clear();
                await _mainPage._mydb.deleteMultipleParametersbytype(_inputCategory);
                await _mainPage._mydb.DeleteDocumentPropertyChangesForCategory(_inputCategory);
                _mainPage._mydb.deleteCusomXmlSchemaByCategory(_inputCategory);
                // Not awaited: the method continues to insertBlankRow and the step update while
                // the read proceeds.
                processFilesReadMetadata();
                insertBlankRow();
                enableDisable = true;
                await _mainPage.setStep4visibility();

            }
            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }

        }

        /// <summary>
        /// Back from the per-file property view to the file list; the file grid object is still
        /// current, so nothing is rebuilt.
        /// </summary>
        public void ReturnToDocumentList(object sender, RoutedEventArgs e)
        {
            BTreturntodocumentlist.Visibility = Visibility.Collapsed;
            TBfilenameforproperties.Visibility = Visibility.Collapsed;
            SVbyfileorproperty.Content = _fileSelectorGrid;
        }

        /// <summary>
        /// Back from the file-name drill-down to the unique value list; the list content is dropped
        /// so the next drill-down builds a new one.
        /// </summary>
        public void ReturnToUniquePropertyList(object sender, RoutedEventArgs e)
        {
            BTreturnToUniquePropertyList.Visibility = Visibility.Collapsed;
            TBfilenameforproperties.Visibility = Visibility.Collapsed;
            TBpropertyInfo.Visibility = Visibility.Collapsed;
            DGuniquepropertylist.Visibility = Visibility.Visible;
            SVfileList.Content = null;
            SVfileList.Visibility = Visibility.Collapsed;
        }

        public void CBhidepropertieswithblankvalues_Click(object sender, RoutedEventArgs e)
        {
            showPropertiesForFile();
        }

        /// <summary>
        /// The button's Tag holds the parameter id. The parameter is deleted from the database and
        /// the collection; an id that matches nothing changes nothing, but a blank row is still
        /// ensured.
        /// </summary>
        public void DeleteButtonPressedInGrid_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;

            try
            {
                int id = Convert.ToInt32(btn.Tag.ToString());
                LorsaNex.parameters par =  _docSettings.FirstOrDefault(p => p.id == id);
                if (par != null)
                {
                    _mainPage._mydb.deleteMultipleParameter(par);
                    _docSettings.Remove(par);
                    updateMessageToUser();

                    // A deleted quick-update parameter also clears its field. TextToReplace is
                    // blanked first so updatequickupdatefiels writes an empty string into the
                    // model.
                    if (par.QuickUpdate == true)
                    {
                        par.TextToReplace = "";
                        updatequickupdatefiels(par);

                    }
                }


                insertBlankRow();

            }
            catch (Exception pError)
            {
                _mainPage._errorHandler.Invoke(pError.Message, pError, new System.Diagnostics.StackTrace(true));
            }

        }

        /// <summary>
        /// Writes a parameter's TextToReplace into the quick-update field with the same schema id.
        /// Ids 4 and 12 leave the model untouched, and the two date ids clear the date no matter
        /// what text the parameter holds.
        /// </summary>
        private void updatequickupdatefiels(LorsaNex.parameters dp)
        {

            switch (dp.XmlSchemaId)
            {
                case 4:
                    return; //Number of Characters
                case 12:
                    return; //Thumbnail "thumbnail.ico"
                case 3:
                    docpropquickupdate.Company = dp.TextToReplace;
                    break;
                case 13:
                    docpropquickupdate.Author = dp.TextToReplace;
                    break;
                case 5:
                    docpropquickupdate.Lastmodifiedby = dp.TextToReplace;
                    break;              
                case 14:
                    docpropquickupdate.Manager = dp.TextToReplace;
                    break;               
                case 11:
                    docpropquickupdate.Title = dp.TextToReplace;
                    break;               
                case 9:
                    docpropquickupdate.Tags = dp.TextToReplace;
                    break;              
                case 8:
                    docpropquickupdate.Categories = dp.TextToReplace;
                    break;            
                case 50:
                    docpropquickupdate.Status = dp.TextToReplace;
                    break;               
                case 10:
                    docpropquickupdate.Subject = dp.TextToReplace;
                    break;                
                case 49:
                    docpropquickupdate.Hyperlinkbase = dp.TextToReplace;
                    break;               
                case 6:
                    docpropquickupdate.Datecreated = null;
                    break;               
                case 7:
                    docpropquickupdate.Datemodified = null;
                    break;
            }
        }

        /// <summary>
        /// Adds an empty parameter with schema id 13 when no non-quick parameter exists.
        /// Quick-update rows are filtered out of the grid, so without this the grid could show no
        /// editable row at all.
        /// </summary>
        public void insertBlankRow()
        {
            if (_docSettings.Where(p => p.QuickUpdate != true).Count() == 0)
            {

                // Not awaited; the row appears once getNewParm has yielded and written to the
                // database.
                getNewParm(13, "",false, false);

            }
        }

        /// <summary>
        /// The combo box's Tag holds the parameter id. The selected schema entry's Id becomes that
        /// parameter's XmlSchemaId. A missing parameter or a cleared selection throws and is
        /// reported through the error handler.
        /// </summary>
        public void CMBselectProperty_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox cmb = (ComboBox)sender;
                LorsaNex.xmlBySchemaCategory thisxmlbycategory = (LorsaNex.xmlBySchemaCategory)cmb.SelectedItem;

                LorsaNex.parameters thisSelection = _docSettings.FirstOrDefault(p => p.id == Convert.ToInt32(cmb.Tag));
                thisSelection.XmlSchemaId = thisxmlbycategory.Id;
            }
            catch(Exception panote)
            {
                _mainPage._errorHandler(panote.Message, panote, new System.Diagnostics.StackTrace(true));
            }


        }


        public void CMBselectProperty_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {

            try
            {
                ComboBox cmb = (ComboBox)sender;
                // Offers only schema entries of this category, ordered by EntryFullName and then
                // DisplayLabel, and preselects the one matching the parameter's current schema id.
                cmb.ItemsSource = _mainPage._xmlPropertyChangeList.Where(x => x.category == _inputCategory).OrderBy(p=>p.EntryFullName).ThenBy(p=>p.DisplayLabel); ;
                LorsaNex.parameters thisSelection = _docSettings.FirstOrDefault(p => p.id == Convert.ToInt32(cmb.Tag));
                LorsaNex.xmlBySchemaCategory xmlbyschemacategorythis = _mainPage._xmlPropertyChangeList.FirstOrDefault(p => p.Id == thisSelection.XmlSchemaId);
                if (xmlbyschemacategorythis != null)
                {
                    cmb.SelectedItem = xmlbyschemacategorythis;
                }
            }
            catch (Exception panote)
            {

                _mainPage._errorHandler(panote.Message, panote, new System.Diagnostics.StackTrace(true));
            }
        }

        /// <summary>
        /// Runs whenever the window closes, whether by the save button or otherwise.
        /// </summary>
        private async  void multipleParameterEntry_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            saveWorkBEforeExisting();

        }

        /// <summary>
        /// Saves only when something was edited or the window is new. Empty rows are removed first,
        /// the quick-update fields are then turned into parameters, and only after that is the
        /// whole collection upserted for this category, so the stored list matches what the user
        /// sees.
        /// </summary>
        public async void saveWorkBEforeExisting()
        {
            await Task.Delay(0);
    
            messageText = "Please wait, saving work";

            try
            {
                if (_amIdirty)
                {
                    trimDocumentPropertyParameters();
                    setUpQuickUpdateParameters();
                    await _mainPage._mydb.upsertMultipleParameters(_docSettings.ToList(), _inputCategory);
                }
                // Runs on both the saved and the unchanged path, so the main page message and step
                // visibility are refreshed either way.
                updateMessageToUser();

            }
            catch (Exception em)
        {
                _mainPage._errorHandler(em.Message, em, new System.Diagnostics.StackTrace(true));
            }

        }





        /// <summary>
        /// Removes every parameter whose find and replace texts are both empty. The query is rerun
        /// after each removal because the collection cannot change while it is being enumerated.
        /// Three blank rows among five leave two. Quick-update parameters always have ".*" as find
        /// text, so they survive.
        /// </summary>
        public void trimDocumentPropertyParameters()
        {
            if (_docSettings.Count > 0)
            {
                while (_docSettings.Any(p => string.IsNullOrEmpty(p.TextToFind) && string.IsNullOrEmpty(p.TextToReplace)))
                {
                    LorsaNex.parameters p = _docSettings.FirstOrDefault(x => string.IsNullOrEmpty(x.TextToFind) && string.IsNullOrEmpty(x.TextToReplace));
                    _docSettings.Remove(p);
                }
            }
        }

        public void ShowHelpForTextOptionMenuItem(object sender, RoutedEventArgs e)
        {
            try
            {
                SollaTra.Common.Util.showhelp("Text Options.htm");
            }
            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }
        }
        /// <summary>
        /// Sets the check mark of one find-option menu item from the parameter named by its Tag.
        /// The headers carry an underscore access-key marker, which is why the cases include it.
        /// "_Text" is checked only when neither regex nor wildcard find is on.
        /// </summary>
        public void TextToFindOption_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mu = (MenuItem)sender;
                LorsaNex.parameters thisSelection = _docSettings.FirstOrDefault(p => p.id == Convert.ToInt32(mu.Tag));

                switch (mu.Header.ToString())
                {
                    case "_Text":
                        if (thisSelection.WildCardsFind == false && thisSelection.RegExpFind == false)
                        {
                            mu.IsChecked = true;
                        }
                        else
                        {
                            mu.IsChecked = false;
                        }
                        break;
                    case "_Regular Expressions":
                        if (thisSelection.RegExpFind == true)
                        {
                            mu.IsChecked = true;
                        }
                        else
                        {
                            mu.IsChecked = false;
                        }
                        break;
                    case "_WildCard":
                        if (thisSelection.WildCardsFind == true)
                        {
                            mu.IsChecked = true;
                        }
                        else
                        {
                            mu.IsChecked = false;
                        }
                        break;
                }
            }
            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }

        }

        public void TextToFind_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                TextBox tb = (TextBox)sender;
                LorsaNex.parameters thisSelection = _docSettings.FirstOrDefault(p => p.id == Convert.ToInt32(tb.Tag));
                // Restyles the box for the parameter as soon as it loads. The changed, focus and
                // lost-focus handlers below repeat the same call.
                CustomVisualControls.setTextBoxWatermarkBackground(tb, thisSelection);
            }
            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }

        }


        /// <summary>
        /// Any edit to a parameter text marks the window dirty, so closing saves, and the box is
        /// restyled for the current contents. Awaiting Task.Delay(0) completes at once and does not
        /// yield.
        /// </summary>
        public async void textBoxValueChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            await Task.Delay(0);
            _amIdirty = true;
            TextBox tb = (TextBox)sender;


            LorsaNex.parameters thisSelection = _docSettings.FirstOrDefault(p => p.id == Convert.ToInt32(tb.Tag));
            CustomVisualControls.setTextBoxWatermarkBackground(tb, thisSelection);
        }

        /// <summary>
        /// Quick-update edits only mark the window dirty. The fields are copied into parameters at
        /// save time by setUpQuickUpdateParameters.
        /// </summary>
        public async void textBoxValueChangedQuickUpdate(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            await Task.Delay(0);
            _amIdirty = true;

        }

        private async void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            await Task.Delay(0);
            TextBox tb = (TextBox)sender;
            LorsaNex.parameters thisSelection = _docSettings.FirstOrDefault(p => p.id == Convert.ToInt32(tb.Tag));
            CustomVisualControls.setTextBoxWatermarkBackground(tb, thisSelection);
        }

        private async void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            await Task.Delay(0);
            TextBox tb = (TextBox)sender;
            LorsaNex.parameters thisSelection = _docSettings.FirstOrDefault(p => p.id == Convert.ToInt32(tb.Tag));
            CustomVisualControls.setTextBoxWatermarkBackground(tb, thisSelection);
        }



        /// <summary>
        /// Opens the special character picker without blocking, passing the parameter id from the
        /// menu item's Tag. The picker later calls scs_returnValue_replace with that id and the
        /// chosen text.
        /// </summary>
        public void SpecialCharacterForTextToReplaceItemClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem itemclicked = (MenuItem)sender;
                SpecialCharacterSelect specialcharwindow = new SpecialCharacterSelect(itemclicked.Tag.ToString());
                specialcharwindow.returnValue += new Action<string, string>(scs_returnValue_replace);
                specialcharwindow.Show();
            }
            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }

        }


        /// <summary>
        /// Appends the chosen characters to the end of TextToReplace rather than at the caret. An
        /// id that matches no parameter is ignored.
        /// </summary>
        void scs_returnValue_replace(string parameterId, string value)
        {
            LorsaNex.parameters thisSelection = _docSettings.FirstOrDefault(p => p.id == Convert.ToInt32(parameterId));
            if (thisSelection != null) thisSelection.TextToReplace = thisSelection.TextToReplace + value;

        }

        public void SpecialCharacterForTextToFindItemClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem itemclicked = (MenuItem)sender;
                SpecialCharacterSelect specialcharwindow = new SpecialCharacterSelect(itemclicked.Tag.ToString());
                specialcharwindow.returnValue += new Action<string, string>(scs_returnValue);
                specialcharwindow.Show();
            }
            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }
        }


        /// <summary>
        /// Same as the replace callback, but appends to TextToFind.
        /// </summary>
        void scs_returnValue(string parameterId, string value)
        {
            LorsaNex.parameters thisSelection = _docSettings.FirstOrDefault(p => p.id == Convert.ToInt32(parameterId));
            if (thisSelection != null) thisSelection.TextToFind = thisSelection.TextToFind + value;
        }


        /// <summary>
        /// Applies a find-mode choice from the menu. Every sibling item except the clicked one is
        /// unchecked first; each flag is then set from its own item's check state as it stands
        /// after the click.
        /// </summary>
        public void RegularExpressionMenuForTextToFindItemClicked(object sender, RoutedEventArgs e)
        {
            try
            {

                MenuItem thisMU = (MenuItem)sender;
                LorsaNex.parameters thisSelection = _docSettings.FirstOrDefault(p => p.id == Convert.ToInt32(thisMU.Tag));


                MenuItem func = (MenuItem)thisMU.Parent;
                foreach (MenuItem mu in func.Items)
                {
                    // Unchecking before the switch matters, because the switch reads mu.IsChecked.
                    // If the user clicks "_WildCard" while regex is on, the regex item is
                    // unchecked here, so RegExpFind becomes false and WildCardsFind true.
                    if ((thisMU.Header.ToString() != mu.Header.ToString())) mu.IsChecked = false; // make sure other boxes are unchecked
                    
                    switch (mu.Header.ToString())
                    {
                        case "_Text":

                            if (thisMU.Header.ToString() == mu.Header.ToString())
                            {
                                // Choosing plain text resets all four mode flags, find and replace
                                // alike, since pattern replacements need a pattern find.
                                thisSelection.RegExpReplace = false;
                                thisSelection.WildCardsReplace = false;
                                thisSelection.RegExpFind = false;
                                thisSelection.WildCardsFind = false;
                            }
                            break;
                        case "_Regular Expressions":
                            if (mu.IsChecked == true)
                            {
                                thisSelection.RegExpFind = true;
                                // Turning on a pattern mode clears wholeWordMustMatch.
                                thisSelection.wholeWordMustMatch = false;
                            }
                            else thisSelection.RegExpFind = false;
                            break;

                        case "_WildCard":

                            if (mu.IsChecked == true)
                            {
                                thisSelection.WildCardsFind = true;
                                thisSelection.wholeWordMustMatch = false;
                            }
                            else 
                                thisSelection.WildCardsFind = false;
                            break;

                    }
                }
                try
                {
                    // Pushes any pending cell edit into the parameter before the grid is
                    // refreshed; a failure here is ignored so the refresh still runs.
                    DGfindreplacesettings.CommitEdit();
                }
                catch
                { }

                RefreshGrid();
            }
            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }
        }


        /// <summary>
        /// Applies a replace-mode choice using the same sibling-unchecking pattern as the find
        /// menu. "_Text" clears only the replace flags and leaves the find mode as it is.
        /// </summary>
        public void RegularExpressionMenuForTextToReplaceItemClicked(Object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem thisMU = (MenuItem)sender;
                LorsaNex.parameters thisSelection = _docSettings.FirstOrDefault(p => p.id == Convert.ToInt32(thisMU.Tag));
                MenuItem func = (MenuItem)thisMU.Parent;
                foreach (MenuItem mu in func.Items)
                {
                    if ((thisMU.Header.ToString() != mu.Header.ToString()))
                    {
                        //make sure all boxes are unchecked for stuff that this is not
                        mu.IsChecked = false;
                    }

                    switch (mu.Header.ToString())
                    {
                        case "_Text":

                            if (thisMU.Header.ToString() == mu.Header.ToString())
                            {
                                thisSelection.RegExpReplace = false;
                                thisSelection.WildCardsReplace = false;
                            }
                            break;
                        case "_Regular Expressions":
                            if (mu.IsChecked == true)
                            {
                                thisSelection.RegExpReplace = true;
                                thisSelection.wholeWordMustMatch = false;
                                // A pattern replace needs a pattern find, so when find is plain
                                // text it is switched to the matching mode. Choosing regex replace
                                // on a plain-text find sets RegExpFind, while an existing wildcard
                                // find is kept.
                                if ((!thisSelection.RegExpFind) && (!thisSelection.WildCardsFind))
                                {
                                    thisSelection.RegExpFind = true;
                                    thisSelection.WildCardsFind = false;
                                }
                            }
                            else thisSelection.RegExpReplace = false;
                            break;

                        case "_WildCard":

                            if (mu.IsChecked == true)
                            {
                                thisSelection.WildCardsReplace = true;
                                thisSelection.wholeWordMustMatch = false;
                                if ((!thisSelection.RegExpFind) && (!thisSelection.WildCardsFind))
                                {
                                    thisSelection.WildCardsFind = true;
                                    thisSelection.RegExpFind = false;
                                }
                            }
                            else thisSelection.WildCardsReplace = false;
                            break;

                    }
                }

                RefreshGrid();
            }
            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }
        }


        /// <summary>
        /// Commits any pending edit and redraws the grid so flags changed in code show in their
        /// cells. Exceptions, such as a refresh during an edit, are ignored.
        /// </summary>
        private void RefreshGrid()
        {
            try
            {
                DGfindreplacesettings.CommitEdit();

                DGfindreplacesettings.Items.Refresh();
                DGfindreplacesettings.UpdateLayout();

            }
            catch
            { }
        }



        /// <summary>
        /// Mirror of TextToFindOption_Loaded for the replace-mode menu, reading RegExpReplace and
        /// WildCardsReplace.
        /// </summary>
        public void TextToReplaceOption_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mu = (MenuItem)sender;
                LorsaNex.parameters thisSelection = _docSettings.FirstOrDefault(p => p.id == Convert.ToInt32(mu.Tag));

                switch (mu.Header.ToString())
                {
                    case "_Text":
                        if (thisSelection.WildCardsReplace == false && thisSelection.RegExpReplace == false)
                        {
                            mu.IsChecked = true;
                        }
                        else
                        {
                            mu.IsChecked = false;
                        }
                        break;
                    case "_Regular Expressions":
                        if (thisSelection.RegExpReplace == true)
                        {
                            mu.IsChecked = true;
                        }
                        else
                        {
                            mu.IsChecked = false;
                        }
                        break;
                    case "_WildCard":
                        if (thisSelection.WildCardsReplace == true)
                        {
                            mu.IsChecked = true;
                        }
                        else
                        {
                            mu.IsChecked = false;
                        }
                        break;
                }
            }
            catch (Exception zError)
            {
                _mainPage._errorHandler(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }
        }


        #region Tab Control methods

        /// <summary>
        /// The tab whose Tag is "3" shows the operations panel with the add and clean buttons;
        /// every other tab hides it. completeCleanMetadata calls this handler directly after
        /// switching tabs.
        /// </summary>
        public void TabItemFindReplaceGodFocus(object sender, RoutedEventArgs e)
        {
            TabItem tb = (TabItem)sender;
            messageText = "";
            // show buttons for  add new parameter etc
            if (tb.Tag.ToString() == "3")
            {
                SPoperations.Visibility = Visibility.Visible;
            }
            else
            {
                SPoperations.Visibility = Visibility.Collapsed;
            }
        }

        public void TabItemFindReplaceLostFocus(object sender, RoutedEventArgs e)
        {
        }


        #endregion


        #region import / export to CSV


        /// <summary>
        /// When a user clicks update, it wll populate the find / replace grid with the information displayed on the doc option grid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void updatefindreplace_Click(object sender, RoutedEventArgs e)
        {
            await Task.Delay(1);
            try
            {
                Button thisUpdateButton = (Button)sender;
                // The Tag holds the record Id numbered in processFilesReadMetadata, matched
                // together with this category. The found record becomes a new parameter whose find
                // text is the file's current value, and the find/replace tab is selected.
                LorsaNex.DocumentPropertyChanges dp = _mainPage._documentPropertyOldValuesByFile.FirstOrDefault(p => p.Id == Convert.ToInt32(thisUpdateButton.Tag.ToString()) && p.category == _inputCategory);
                if (dp != null)
                {

                    getNewParm(dp.XmlSchemaId.Value, dp.OldValue);
                    TabItems.SelectedIndex = 2;
                    TabItems.SelectedItem = TabItemFindReplace;
                }
                // With more than five rows, the last row is scrolled into view so the new
                // parameter is visible.
                if (DGfindreplacesettings.Items != null && DGfindreplacesettings.Items.Count > 5)
                {
                    DGfindreplacesettings.ScrollIntoView(DGfindreplacesettings.Items[DGfindreplacesettings.Items.Count - 1]);
                }
            }
            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }
        }

        private async void updatefindreplace_for_unique_property_Click(object sender, RoutedEventArgs e)
        {
            await Task.Delay(1);
            try
            {
                Button thisUpdateButton = (Button)sender;
                // The Tag here holds a unique-list entry id, so one click creates a parameter for
                // a value shared by many files.
                LorsaNex.Common.UniquePropertyList upl = _localIniquePropertyList.FirstOrDefault(p => p.id == Convert.ToInt32(thisUpdateButton.Tag.ToString()));
                if (upl != null)
                {

                    getNewParm(upl.XmlSchemaId, upl.OldValue);
                    TabItems.SelectedIndex = 2;
                    TabItems.SelectedItem = TabItemFindReplace;
                }
                if (DGfindreplacesettings.Items != null && DGfindreplacesettings.Items.Count > 5)
                {
                    DGfindreplacesettings.ScrollIntoView(DGfindreplacesettings.Items[DGfindreplacesettings.Items.Count - 1]);
                }
            }
            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }
        }


        public async void BTaddfindReplaceOperation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passes dontremoveempty so existing blank rows are kept while the user adds more.
                getNewParm(13, "",false, true);

                updateMessageToUser();
            }
            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }
        }

        /// <summary>
        /// Adds a parameter for a schema id with the given find text, subject to two limits. When
        /// the registration product value equals the string compared, at most five parameters may
        /// exist. Otherwise, unless the registration id is positive, only two: with two parameters
        /// present the message box appears and nothing is added.
        /// </summary>
        public async void getNewParm(int XmlschemaID, string findreplacestring, bool regularExpression = false, bool dontremoveempty = false)
        {
            try
            {
                await Task.Delay(1);
                // Quick-update parameters count towards both limits, since the count is over the
                // whole collection.
                if ((SollaTra.Common.Registration._PGexisProduct == "GOFRL") && (_docSettings.Count()>4))
                {
                    SollaTra.Common.Registration.showNotSupportedWarning("more than 5 document property substitutions at a time", false, this.Top, this.Left);
                    return;
                }
                if ((SollaTra.Common.Registration._PGregistrationid > 0) || (_docSettings.Count() < 2))
                {
                    // Blank rows are normally pruned before adding, so repeated clicks on UPDATE
                    // do not pile up empty rows.
                    if (!dontremoveempty) trimDocumentPropertyParameters();

                    LorsaNex.parameters parm = LorsaNex.Common.LorsaNexUtil.createDefaultParameter(_inputCategory, true);
                    parm.type = _inputCategory;
                    parm.XmlSchemaId = XmlschemaID;
                    parm.TextToFind = findreplacestring;
                    parm.RegExpFind = regularExpression;

                    // Written to the database before joining the collection, so the stored copy
                    // exists once the row appears.
                    await _mainPage._mydb.writeMultipleParameter(parm);
                    _docSettings.Add(parm);

                    if (DGfindreplacesettings.Items.Count > 0) DGfindreplacesettings.ScrollIntoView(DGfindreplacesettings.Items[DGfindreplacesettings.Items.Count - 1]);

            }
            else
            {
                System.Windows.MessageBox.Show(string.Format("You must purchase a license for this software to add more than 2 document property changes.  Go to: {0}","www.product-site.example"));
            }
        }
            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }
        }


        /// <summary>
        /// Builds and stores a parameter without the licence checks and without touching the
        /// collection, for callers on a background thread. The database write is not awaited, and
        /// any failure returns null after being reported.
        /// </summary>
        public LorsaNex.parameters getNewParmSilent(int XmlschemaID, string findreplacestring, bool regularExpression, int currentCount)
        {
            try
            {
                LorsaNex.parameters parm = LorsaNex.Common.LorsaNexUtil.createDefaultParameter(_inputCategory, true);
                parm.type = _inputCategory;
                parm.XmlSchemaId = XmlschemaID;
                parm.TextToFind = findreplacestring;
                parm.RegExpFind = regularExpression;

                _mainPage._mydb.writeMultipleParameter(parm);

                return parm;
            }
            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));

                return null;
            }
        }

        /// <summary>
        /// Sets the status text from the current state and then tells the main page. The
        /// substitution count is every parameter with non-empty find text, quick-update ones
        /// included. A cancel replaces the message and resets the progress bar.
        /// </summary>
        public async void updateMessageToUser()
        {
            int numberOfFileSelected = 0;
            if (_mainPage._listOfSpecificFilesSelected != null) numberOfFileSelected = _mainPage._listOfSpecificFilesSelected.Where(p => p.useFile == true).Count();
            
            
            if (!Util._cancelAllThreads)
            {
                if (_mainPage._documentPropertyOldValuesByFile.Count > 0)
                {
                    messageText = string.Format("Completed. Total {0} files loaded. Number of substitutions entered: {1}.", numberOfFileSelected, _docSettings.Where(p => !string.IsNullOrEmpty(p.TextToFind)).Count());
                }
                else
                    messageText = "";
            }
            else  //Cancelled
            {
                messageText = "Operation cancelled.";
                PBprogress.Value = 0;
            }
            _mainPage.setDocumentPropertiesMessage();
            
            await _mainPage.setStep4visibility();
        }


        public void BThelpButtonClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                SollaTra.Common.Util.showhelp("Document Properties.htm");
            }

            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }
        }

        /// <summary>
        /// Saves the current work first and then writes the parameters as a CSV template, one block
        /// per schema entry of this category. An entry with no parameters still gets a default row,
        /// so the export lists every property the import can match by schema and element.
        /// </summary>
        public async void SaveToCSV(object sender, RoutedEventArgs e)
        {
            saveWorkBEforeExisting();
            messageText = "Exporting...";
            try
            {

                System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog1.Filter = "(csv)|*.csv;";
                saveFileDialog1.RestoreDirectory = true;

                if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The file is created or overwritten in UTF-8.
                    using (StreamWriter outputFileStream = new StreamWriter(saveFileDialog1.FileName, false, Encoding.UTF8))
                    {

                        await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", "Schema"));
                        await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", "Element"));
                        await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", "Text To Find"));
                        await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", "Regex Find"));
                        await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", "WildCard Find"));
                        await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", "Text To Replace"));
                        await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", "Regex Replace"));
                        await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", "WildCard Replace"));
                        await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", "case Insensitive"));
                        await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\"\n", "whole Word"));
                        int i = 0;
                        foreach (LorsaNex.xmlBySchemaCategory xm in _mainPage._xmlPropertyChangeList.Where(x=>x.category == _inputCategory))
                        {
                            i = 0;
                            // Parameters are matched to schema entries by type and XmlSchemaId, so
                            // a parameter whose schema id is not in the list is not exported.
                            foreach (LorsaNex.parameters par in _docSettings.Where(p => p.type == _inputCategory && p.XmlSchemaId==xm.Id))
                            {
                                i++;
                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", xm.schema));
                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", xm.DisplayLabel));

                                // Text fields are quoted with inner quotes doubled, the usual CSV
                                // escaping: a find text of a"b is written as "a""b".
                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", par.TextToFind.Replace("\"", "\"\"")));
                                // Booleans are formatted by String.Format as True or False, which
                                // importRecordLogic reads back on import.
                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("{0},", par.RegExpFind));
                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("{0},", par.WildCardsFind));

                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", par.TextToReplace.Replace("\"", "\"\"")));

                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("{0},", par.RegExpReplace));
                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", par.WildCardsReplace));

                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("{0},", par.caseInsensitive));
                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("{0}\n", par.wholeWordMustMatch));


                            }
                            // No parameter for this entry, so a placeholder row with empty texts
                            // and default flags is written.
                            if (i == 0)
                            {
                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", xm.schema));
                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", xm.DisplayLabel));
                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", ""));
                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("{0},", "FALSE"));
                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("{0},", "FALSE"));
                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", ""));
                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("{0},", "FALSE"));
                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", "FALSE"));
                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("{0},", "FALSE"));
                                await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("{0}\n", "TRUE"));


                            }

                        }

                        outputFileStream.Close();
                        TBmessage.Text = "Export completed successfully!";
                    }
                }
                else
                    TBmessage.Text = "Export cancelled...";
                

            }
            catch            (Exception zError)
            {
                TBmessage.Text = string.Format("Error: {0} ", zError.Message);
                MessageBox.Show(string.Format("Error: {0} ", zError.Message), "ERROR Opening File", MessageBoxButton.OK);
            }
            
            
        }


        /// <summary>
        /// Replaces this category's parameters with rows read from a CSV or xlsx template. The
        /// first row maps column headers to positions; each later row becomes a parameter only when
        /// its schema and element columns match a schema entry and it has a find or replace text.
        /// </summary>
        public async void LoadFromExcelTemplateClicked(object sender, RoutedEventArgs e)
        {
            // Import is blocked when the registration product value equals the string compared.
            if (SollaTra.Common.Registration._PGexisProduct == "GOFRL")
            {
                SollaTra.Common.Registration.showNotSupportedWarning("loading from EXCEL template", false, this.Top, this.Left);
                return;

            }
            messageText = "Loading data from excel template.....";
            _forceMessageToUser = false;
            PBprogress.IsIndeterminate = true;
            ObservableCollection<LorsaNex.parameters> tempParameterList = new ObservableCollection<LorsaNex.parameters>();
            List<SollaTra.Common.templateHeader> templateHeaders = new List<SollaTra.Common.templateHeader>();

            bool headersFound = false;
            int rowCounter = 0;
            int cellCounter;
            int totalDataRows = 0;
            string submessage = "";

            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "(csv or xlsx)|*.csv;*.xlsx;";

            var result = ofd.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // The choice is made on whether the lower-cased name contains ".csv" anywhere;
                    // everything else takes the zip path.
                    if (ofd.FileName.ToLower().Contains(".csv"))
                    {
                        // Fields are comma-delimited and may be quoted, with whitespace kept as
                        // written.
                        using (TextFieldParser reader = new Microsoft.VisualBasic.FileIO.TextFieldParser(ofd.FileName, Encoding.ASCII))
                        {
                            reader.TextFieldType = FieldType.Delimited;
                            reader.SetDelimiters(",");
                            reader.HasFieldsEnclosedInQuotes = true;
                            reader.TrimWhiteSpace = false;

                            while (!reader.EndOfData)
                            {
                                cellCounter = 0;
                                String[] values;
                                try
                                {
                                    // A line that fails to parse is skipped without advancing
                                    // rowCounter, so if the header line fails, the next line is
                                    // taken as the header.
                                    values = reader.ReadFields();
                                }
                                catch (Exception zx)
                                {
                                    System.Exception excep = zx;
                                    continue;
                                }
                                if (rowCounter == 0)
                                {
                                    foreach (string cell in values)
                                    {
                                        if (!string.IsNullOrEmpty(cell))
                                        {
                                            SollaTra.Common.templateHeader th = new SollaTra.Common.templateHeader();
                                            th.columnID = cell.ToLower();
                                            th.columnNumber = cellCounter;
                                            // Only the first header name seen for a column
                                            // position is kept.
                                            if (!templateHeaders.Any(x => x.columnNumber == cellCounter))
                                            {
                                                templateHeaders.Add(th);
                                                headersFound = true;
                                            }
                                        }
                                        // Every header cell, blank or not, takes its column's position.
                                        cellCounter++;
                                    }
                                }
                                else
                                {
                                    //grab parameter
                                    LorsaNex.parameters p = LorsaNex.Common.LorsaNexUtil.createDefaultParameter(_inputCategory);
                                    cellCounter = 0;
                                    string schema = "";
                                    string element = "";
                                    foreach (string cell in values)
                                    {
                                        // Each cell is routed by its column's header name to
                                        // importRecordLogic, which fills the parameter. The schema
                                        // and element columns are also kept for the lookup.
                                        SollaTra.Common.templateHeader th = templateHeaders.SingleOrDefault(x => x.columnNumber == cellCounter);
                                        if (th != null) SollaTra.Common.Util.importRecordLogic(th.columnID.ToLower(), p, cell);
                                        if (th != null && th.columnID.ToLower() == "schema") schema = cell;
                                        if (th != null && th.columnID.ToLower() == "element") element = cell;
                                        cellCounter++;
                                    }

                                    // Schema and element are matched case-insensitively against
                                    // the schema list's schema and DisplayLabel. A row with no
                                    // match, or with both texts blank, is skipped and does not
                                    // advance rowCounter.
                                    LorsaNex.xmlBySchemaCategory xbySc = _mainPage._xmlPropertyChangeList.FirstOrDefault(x => x.schema.ToLower() == schema.ToLower() && x.DisplayLabel.ToLower() == element.ToLower());
                                    if ((xbySc == null)||((string.IsNullOrEmpty(p.TextToFind.Trim())&&(string.IsNullOrEmpty(p.TextToReplace.Trim())))))
                                    {
                                        continue;

                                    }

                                    p.XmlSchemaId = xbySc.Id;
                                    totalDataRows++;
                                    // Without a positive registration id the third accepted row
                                    // stops the read, so at most two rows load, and the warning is
                                    // shown afterwards.
                                    if ((totalDataRows > 2)&&(SollaTra.Common.Registration._PGregistrationid < 1))
                                    {
                                        _forceMessageToUser = true;
                                        break;
                                    }
                                    SollaTra.Common.Util.finalizeParameterRecord(p);
                                    tempParameterList.Add(p);
                                    // rowCounter counts the header and accepted rows; once it
                                    // passes 10000 the read stops.
                                    if (rowCounter > 10000)
                                    {
                                        break;
                                    }

                                }
                                rowCounter++;

                            }
                        }
                    }
                    else
                    {
                        // Any file not ending in ".csv" is opened as an xlsx zip package. Headers
                        // are keyed by cell.ColumnIndex rather than position. The first row that
                        // yields any header is the header row. Both are disposed when this block
                        // ends, a failed read included.
                        using System.IO.FileStream fs = new System.IO.FileStream(ofd.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                        using ZipArchive ZAfrom = new ZipArchive(fs, ZipArchiveMode.Read);
                        // Worksheets are enumerated from the opened package.
                        foreach (Excel.worksheet worksheet in Excel.Workbook.Worksheets(ZAfrom))
                        {

                            foreach (Excel.Row row in worksheet.Rows)
                            {

                                //grab parameter

                                LorsaNex.parameters p = LorsaNex.Common.LorsaNexUtil.createDefaultParameter(_inputCategory);
                                cellCounter = 0;
                                string schema = "";
                                string element = "";
                                foreach (Excel.Cell cell in row.Cells)
                                {
                                    if (cell != null)
                                    {
                                        // Only non-null cells are counted; header mapping and
                                        // lookup use cell.ColumnIndex, not this count.
                                        cellCounter++;
                                        if (rowCounter == 0)
                                        {
                                            if (!string.IsNullOrEmpty(cell.Text))
                                            {
                                                SollaTra.Common.templateHeader th = new SollaTra.Common.templateHeader();
                                                th.columnID = cell.Text.ToLower();

                                                th.columnNumber = cell.ColumnIndex;
                                                if (!templateHeaders.Any(x => x.columnNumber == cell.ColumnIndex))
                                                {
                                                    templateHeaders.Add(th);
                                                    headersFound = true;
                                                }
                                            }

                                        }
                                        else
                                        {

                                            SollaTra.Common.templateHeader th = templateHeaders.SingleOrDefault(x => x.columnNumber == cell.ColumnIndex);
                                            // Numeric cells (IsAmount) pass their stored Value and
                                            // other cells their displayed Text, for the imported
                                            // fields and for the schema and element lookup alike.
                                            if (th != null) SollaTra.Common.Util.importRecordLogic(th.columnID.ToLower(), p, cell.IsAmount ? cell.Value : cell.Text);
                                            if (th != null && th.columnID.ToLower() == "schema") schema = cell.IsAmount ? cell.Value : cell.Text;
                                            if (th != null && th.columnID.ToLower() == "element") element = cell.IsAmount ? cell.Value : cell.Text;
                                        }

                                    }
                                }
                                // A row that yielded at least one header ends header detection.
                                // rowCounter leaves zero and the flag is cleared, so every later
                                // row is read as data.
                                if (headersFound)
                                {
                                    rowCounter++;
                                    headersFound = false;
                                }
                                else
                                {
                                    LorsaNex.xmlBySchemaCategory xbySc = _mainPage._xmlPropertyChangeList.FirstOrDefault(x => x.schema.ToLower() == schema.ToLower() && x.DisplayLabel.ToLower() == element.ToLower());
                                    // Rows before the header row also reach this check, with empty
                                    // schema and element, and are skipped unless those blanks
                                    // match a schema entry.
                                    if ((xbySc == null) || ((string.IsNullOrEmpty(p.TextToFind.Trim()) && (string.IsNullOrEmpty(p.TextToReplace.Trim())))))
                                    {
                                        continue;

                                    }

                                    p.XmlSchemaId = xbySc.Id;

                                    rowCounter++;
                                    totalDataRows++;
                                    if ((totalDataRows > 2) && (SollaTra.Common.Registration._PGregistrationid < 1))
                                    {
                                        _forceMessageToUser = true;
                                        break;
                                    }
                                    SollaTra.Common.Util.finalizeParameterRecord(p); 
                                    tempParameterList.Add(p);
                                    if (rowCounter > 10000)
                                    {
                                        break;
                                    }
                                }
                            }

                            break; // only the first sheet is handled
                        }
                        ZAfrom.Dispose();
                    }
                    // The stored and displayed parameters are replaced only when at least one row
                    // was accepted, so an empty or unmatched template leaves the current list
                    // intact.
                    if (tempParameterList.Count > 0)
                    {
                        // Old rows for this category are deleted before the upsert, so the
                        // database holds exactly the imported set.
                        await  _mainPage._mydb.deleteMultipleParametersbytype(_inputCategory);
                        await _mainPage._mydb.upsertMultipleParameters(tempParameterList.ToList(), _inputCategory);

                        // The collection is emptied and refilled in place rather than replaced, so
                        // the main page's reference and the grid binding stay valid.
                        _docSettings.Clear();

                        foreach (LorsaNex.parameters p in tempParameterList)
                        {
                            _docSettings.Add(p);
                        }

                        submessage = string.Format("Loaded {0} records.", tempParameterList.Count());
                        // The database already matches the collection, so no save is needed on
                        // close.
                        _amIdirty = false;
                    }
                    else
                    {
                        submessage = "No records loaded. There were no records with non blank \"text to find\"."; 
                    }

                    messageText = string.Format("{0}. {1} Loading Display...", "Load from excel template completed", submessage);

                }
                catch (Exception zError)
                {
                    System.Exception ex = zError;
                    // Any failure, such as a file locked by another program, gives one generic
                    // message and loads nothing.
                    messageText = "Error loading template.  Please make sure the spreadsheet is not already open, and is accessible.";
                }

            }
            else
                messageText = "No template selected - load cancelled.";

            
            PBprogress.IsIndeterminate = false;
            updateMessageToUser();
            // Shown after the import so the rows that did load stay in place.
            if (_forceMessageToUser)
            {
                SollaTra.Common.Registration.showNotSupportedWarning(string.Format(" / is limited to 2 document property substitutions"), false, this.Top, this.Left);
            }

        }

        public void BThelpButtonLoadFromExcelClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                SollaTra.Common.Util.showhelp("Upload Document Properties Substitution data from an EXCEL template.htm");
            }

            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }
        }
        #endregion import / export to CSV


        /// <summary>
        /// Builds one parameter per schema entry from the core, app, people and custom parts,
        /// leaving out entries whose label contains "date". Each has find text ".*" as a regular
        /// expression, so it matches any existing value. The work runs on a background task, and
        /// the results reach the grid on the UI thread through completeCleanMetadata.
        /// </summary>
        private void cleanMetadata()
        {
            //begin at core
            messageText = "";
            ObservableCollection<LorsaNex.parameters> tempCollect = new ObservableCollection<LorsaNex.parameters>();
            bool error = false;
            try
            {
                Task.Factory.StartNew(() =>
                {
                    enableDisable = false;
                    progressBarIndeterminate = true;
                    messageText = "Please wait, loading...";
                    try
                    {
                        // The stored parameters for this category are deleted first; the call is
                        // not awaited.
                        _mainPage._mydb.deleteMultipleParametersbytype(_inputCategory);
                        foreach (LorsaNex.xmlBySchemaCategory xml in _mainPage._xmlPropertyChangeList.Where(p => (p.xmlPartName == "core.xml" || p.xmlPartName == "app.xml" || p.xmlPartName == "people.xml" || p.xmlPartName == "custom.xml") && !p.DisplayLabel.ToLower().Contains("date")))
                        {
                            // Duplicates of a schema id are kept out of the collected set, one
                            // parameter per property.
                            LorsaNex.parameters p = getNewParmSilent(xml.Id, ".*", true, tempCollect.Count());
                            if (p != null)
                            {
                                if (!tempCollect.Any(k => k.XmlSchemaId == xml.Id))
                                    tempCollect.Add(p);
                            }
                        }

                    }
                    catch (Exception pError)
                    {
                        _mainPage._errorHandler.Invoke(pError.Message, pError, new System.Diagnostics.StackTrace(true));
                    }
                }).ContinueWith(ret =>
                {
                    if (!error)
                    {
                        messageText = "";
                        // The continuation may run on a pool thread, so the collection and
                        // controls are updated through the application dispatcher.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            completeCleanMetadata(tempCollect);
                        }));
                    }
                    enableDisable = true;
                    progressBarIndeterminate = false;
                });
            }
            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }
            // Cleared at once rather than when the task finishes, so a LoadScreen run during the
            // clean does not start a second one.
            _cleanMetadata = false;
        }


        public async void BTcleanAllMetadataClick(object sender, RoutedEventArgs e)
        {
            cleanMetadata();
        }

        /// <summary>
        /// Puts the cleaning parameters in place of the current ones, moves to the find/replace tab
        /// with its operations panel, and blanks the quick-update fields, whose parameters the
        /// Clear removed.
        /// </summary>
        public void completeCleanMetadata(ObservableCollection<LorsaNex.parameters> parms)
        {
            // Cleared and refilled in place, keeping the main page's collection object and the
            // grid binding.
            _docSettings.Clear();
            foreach (LorsaNex.parameters p in parms)
            {
                _docSettings.Add(p);
            }
            if ((DGfindreplacesettings != null)&&(DGfindreplacesettings.Items != null) && (DGfindreplacesettings.Items.Count > 0)) DGfindreplacesettings.ScrollIntoView(DGfindreplacesettings.Items[DGfindreplacesettings.Items.Count-1]);
            TabItems.SelectedIndex = 2;
            TabItems.SelectedItem = TabItemFindReplace;
            TabItemFindReplaceGodFocus(TabItemFindReplace, new RoutedEventArgs());
            cleanQuickUpdates();
            Util.showHelpMessage(1, this.Top, this.Left);
            updateMessageToUser();

        }

        private void BTremoveMetadataHelp( object sender, RoutedEventArgs e)
        {
            try
            {
                SollaTra.Common.Util.showhelp("Remove Metadata.htm");
            }
            catch (Exception zError)
            {
                _mainPage._errorHandler.Invoke(zError.Message, zError, new System.Diagnostics.StackTrace(true));
            }
        }



        /// <summary>
        /// Blanks every quick-update text and date but leaves the two set-as-file-date flags as
        /// they are.
        /// </summary>
        private void cleanQuickUpdates()
        {
            docpropquickupdate.Author = "";
            docpropquickupdate.Categories = "";
            docpropquickupdate.Company = "";
            docpropquickupdate.Hyperlinkbase = "";
            docpropquickupdate.Lastmodifiedby ="";
            docpropquickupdate.Manager = "";
            docpropquickupdate.Status = "";
            docpropquickupdate.Subject = "";
            docpropquickupdate.Tags = "";
            docpropquickupdate.Title = "";
            docpropquickupdate.Datecreated = null;
            docpropquickupdate.Datemodified = null;
        }

        /// <summary>
        /// With no records loaded it sets the deferred-export flag and loads first, so LoadScreen
        /// exports once the data is on screen. The direct call that follows exports only if records
        /// already exist on return; otherwise it does nothing and the deferred export does the
        /// work.
        /// </summary>
        private async void BTexportMetadata_Click(object sender, RoutedEventArgs e)
        {
            if (_mainPage._documentPropertyOldValuesByFile.Count() == 0)
            {
                _exportMetadata = true;
                await loadFiles();
            }
            exportMetadata();
        }



        /// <summary>
        /// Writes this category's records as File, Property and Value columns sorted by file name,
        /// then opens the file in its associated program. Records with no schema entry are left
        /// out, and a null value is written as an empty field.
        /// </summary>
        private async void exportMetadata()
        {

            if (_mainPage._documentPropertyOldValuesByFile.Count() != 0)
            {
                messageText = "Exporting...";
                // Cleared before the dialog, so a cancelled dialog does not cause a second prompt
                // after a later load.
                _exportMetadata = false;
                try
                {
                    System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
                    saveFileDialog1.Filter = "(csv)|*.csv;";
                    saveFileDialog1.RestoreDirectory = true;

                    if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        using (StreamWriter outputFileStream = new StreamWriter(saveFileDialog1.FileName, false, Encoding.UTF8))
                        {
                            await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", "File"));
                            await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", "Property"));
                            await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\"\n", "Value"));

                            foreach (LorsaNex.DocumentPropertyChanges dpc in _mainPage._documentPropertyOldValuesByFile.Where(p=>p.category == _inputCategory).OrderBy(x=>x.fileName))
                            {
                                LorsaNex.xmlBySchemaCategory xml = _mainPage._xmlPropertyChangeList.FirstOrDefault(p => p.Id == dpc.XmlSchemaId);
                                if (xml != null)
                                {
                                    await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", dpc.fileName));
                                    // Label and value have inner quotes doubled, the usual CSV
                                    // escaping.
                                    await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\",", xml.DisplayLabel.Replace("\"", "\"\"")));
                                    await SollaTra.Common.Util.WriteTextAsync(outputFileStream, String.Format("\"{0}\"\n", (dpc.OldValue ?? "").Replace("\"", "\"\"")));
                                }

                            }

                            outputFileStream.Close();
                            messageText =  "Export completed successfully!";
                            try
                            {
                                // UseShellExecute lets the operating system pick the program for
                                // the CSV file. If that fails, the message gives the saved path
                                // instead.
                                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(saveFileDialog1.FileName) { UseShellExecute = true }); 
                            }
                            catch
                          {
                                messageText = string.Format("Could not automatically open metadata export file.  It is located here: {0} ", saveFileDialog1.FileName);
                            }
                        }
                    }
                    else
                        messageText = "Export cancelled";


                }
                catch (Exception zError)
                {
                }
            }
        }

        /// <summary>
        /// A ticked box needs a date: without one the warning shows and the tick is undone, so the
        /// set-as-file-date flag is only saved with a date.
        /// </summary>
        private void CBdatemodified_Click(object sender, RoutedEventArgs e)
        {
            CheckBox t = (CheckBox)sender;
            if (t.IsChecked == true)
            {
                if (!QUdatemodified.SelectedDate.HasValue)
                {
                    MessageBox.Show("Please enter a valid Date Modified", "Error in date entry", MessageBoxButton.OK, MessageBoxImage.Warning);
                    t.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Same rule as CBdatemodified_Click, for the Date Created picker.
        /// </summary>
        private void CBdatecreated_Click(object sender, RoutedEventArgs e)
        {
            CheckBox t = (CheckBox)sender;
            if (t.IsChecked == true)
            {
                if (!QUdatecreated.SelectedDate.HasValue)
                {
                    MessageBox.Show("Please enter a valid Date Created", "Error in date entry", MessageBoxButton.OK, MessageBoxImage.Warning);
                    t.IsChecked = false;
                }
            }

        }

    }


}
